// Stand-in for the phone and MAUI's platform layer, which this machine lacks: one UI thread, a window
// handler that does nothing, page creation and layout after each Shell navigation (no renderer does
// them here), and the screen as text with the input lines the README lists.
#pragma warning disable CS0612 // IFontNamedSizeService and NamedSize are obsolete, and still asked for.
using CommunityToolkit.Maui;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.Dispatching;
using TicketVerifierApp.Services;

namespace TicketVerifierApp.Host;

public class Phone
{
    static readonly UiThread Ui = new();

    public MauiApp App { get; private set; } = null!;
    public Shell Shell { get; private set; } = null!;

    /// <summary>Starts the app as the phone would: dispatcher first, then MauiProgram, then the window.</summary>
    public static Phone Start()
    {
        DispatcherProvider.SetCurrent(Ui);
        var phone = new Phone();
        Ui.Invoke(() =>
        {
            // XAML's named font sizes still ask this obsolete service.
            DependencyService.RegisterSingleton<IFontNamedSizeService>(new NamedSizes());
            phone.App = MauiProgram.CreateMauiApp();
            var window = (Window)phone.App.Services.GetRequiredService<IApplication>().CreateWindow(null);
            window.Handler = new NoHandler(new MauiContext(phone.App.Services));
            phone.Shell = (Shell)window.Page!;
            phone.Shell.Navigated += (_, _) => phone.ShowPage();
            phone.ShowPage();
        });
        return phone;
    }

    /// <summary>Creates the page the shell shows and lays it out at a phone's size.</summary>
    void ShowPage()
    {
        ((IShellContentController?)Shell.CurrentItem?.CurrentItem?.CurrentItem)?.GetOrCreateContent();
        ((IView?)Shell.CurrentPage)?.Arrange(new Rect(0, 0, 400, 800));
    }

    Page? TopPage => Shell.Navigation.ModalStack.LastOrDefault() ?? Shell.CurrentPage;

    List<Element> Menu => ((IShellController)Shell).GenerateFlyoutGrouping().SelectMany(group => group).ToList();

    /// <summary>The screen as text: the top popup or page, then the flyout menu.</summary>
    public string Screen() => Ui.Invoke(() =>
    {
        var lines = new List<string> { $"== {TopPage?.Title} ==" };
        Controls(TopPage, lines);
        lines.Add(string.Join("  ", Menu.Select((item, i) =>
            $"[m{i + 1}] {(item as BaseShellItem)?.Title ?? (item as MenuItem)?.Text}")));
        return string.Join(Environment.NewLine, lines);
    });

    /// <summary>One input line: "n text", "n", "mN", "scan CODE", "outside" or "back".</summary>
    public void Input(string line) => Ui.Invoke(() =>
    {
        var (word, text) = line.Split(' ', 2) is [var first, var rest] ? (first, rest) : (line, "");
        if (word == "scan")
            App.Services.GetRequiredService<IScanResultStore>().Raise(text);
        else if (word == "outside")
            _ = (TopPage as PopupPage)?.TapOutsideAsync();
        else if (word == "back")
            Shell.SendBackButtonPressed();
        else if (word.StartsWith('m') && int.TryParse(word[1..], out var m))
            ((IShellController)Shell).OnFlyoutItemSelected(Menu[m - 1]);
        else if (int.TryParse(word, out var n))
            switch (Controls(TopPage, new())[n - 1])
            {
                case Entry entry:
                    entry.Text = text;
                    break;
                case Picker picker:
                    picker.SelectedIndex = int.TryParse(text, out var k) ? k - 1 : picker.Items.IndexOf(text);
                    break;
                case Button button:
                    ((IButtonController)button).SendClicked();
                    break;
            }
    });

    /// <summary>Waits until the UI thread has had nothing to do for a moment, then gives the screen.</summary>
    public string Settle()
    {
        Ui.WaitIdle(TimeSpan.FromMilliseconds(300));
        return Screen();
    }

    /// <summary>Writes the visible elements under element into lines and gives its controls in their numbered order.</summary>
    static List<Element> Controls(Element? element, List<string> lines)
    {
        var controls = new List<Element>();
        void Walk(Element e)
        {
            if (e is VisualElement { IsVisible: false })
                return;
            var number = $"[{controls.Count + 1}]";
            var line = e switch
            {
                Label label => label.Text,
                Entry entry => $"{number} {entry.Placeholder}: {(entry.IsPassword ? new string('*', entry.Text?.Length ?? 0) : entry.Text)}",
                Picker picker => $"{number} {picker.Title}: {picker.SelectedItem}   ("
                    + string.Join(", ", picker.Items.Select((item, i) => $"{i + 1}) {item}")) + ")",
                Button button => $"{number} <{button.Text}>",
                ActivityIndicator { IsRunning: true } => "(trwa ładowanie…)",
                _ => null,
            };
            if (e is Entry or Picker or Button)
                controls.Add(e);
            if (!string.IsNullOrEmpty(line))
                lines.Add(line);
            foreach (var child in ((IVisualTreeElement)e).GetVisualChildren().OfType<Element>())
                Walk(child);
        }
        if (element is not null)
            Walk(element);
        return controls;
    }

    class NamedSizes : IFontNamedSizeService
    {
        // Nothing is drawn here, so one size serves every name.
        public double GetNamedSize(NamedSize size, Type targetElementType, bool useOldSizes) => 14;
    }

    /// <summary>The window's handler: no platform view, only the MauiContext that pages are created from.</summary>
    class NoHandler(IMauiContext context) : IElementHandler
    {
        public object? PlatformView => null;
        public IElement? VirtualView { get; private set; }
        public IMauiContext? MauiContext => context;
        public void SetMauiContext(IMauiContext mauiContext) { }
        public void SetVirtualView(IElement view) => VirtualView = view;
        public void UpdateValue(string property) { }
        public void Invoke(string command, object? args) { }
        public void DisconnectHandler() { }
    }
}
