// Part of the stand-in of the Velbedex server (stubs/VelbedexServer): process entry point.
// Start: dotnet run --project stubs/VelbedexServer -- --urls http://127.0.0.1:5080 [--PasscodeEnforced true] [--ClientId velbedex-mobile-app]
VelbedexServerApp.Build(args).Run();
