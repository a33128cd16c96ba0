// Stand-in for the document server: dotnet run --project stubs/DocServer -- --urls http://127.0.0.1:5080
DocServer.Server.Create(args).Run();
