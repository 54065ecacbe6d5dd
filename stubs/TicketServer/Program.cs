TicketServer.TicketServerApp.Build(args).Run();
