// The start: the device stand-in starts the app's MainLauncher activity, then takes one event a line from standard input.
return Android.Handset.Run(typeof(DALRITRO.App2.Droid.MainActivity).Assembly, System.Console.In);
