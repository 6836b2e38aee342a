/*
 * Optionally sets the shared operating mode from a first argument of Manual or Auto, then prints
 * every key's settings. It then presses each key named by a 1-based number and writes the key data
 * back. A GeneralException ends it with its message and exit code 1.
 */
namespace DRAVEVIO.Robotics.Tps.Controls.Example
{
  using DRAVEVIO.Robotics.Dcl;
  using System;

  /// <summary>
  ///   The host's part: creates the control, presses keys and saves the keys.
  ///   Usage: Example [Manual|Auto] [key number ...]
  /// </summary>
  internal static class Program
  {
    /// <summary>
    ///   Entry point.
    /// </summary>
    /// <param name="args">Arguments.</param>
    /// <returns>0, or 1 after a GeneralException.</returns>
    private static int Main(string[] args)
    {
      try
      {
        int first = 0;
        // The check needs the exact member name, so "Auto" matches but "auto" does not and is then
        // read as a key number below.
        if (args.Length > 0 && Enum.IsDefined(typeof(Controller.OperatingModeType), args[0]))
        {
          // The mode is static in the controller, so it outlives this disposed instance.
          using (Controller ctrl = new Controller())
          {
            ctrl.OperatingMode = (Controller.OperatingModeType)Enum.Parse(typeof(Controller.OperatingModeType), args[0]);
          }

          first = 1;
        }

        TpsProgrammableKeys keys = new TpsProgrammableKeys();
        foreach (TpsProgrammableKeys.KeyAction key in keys.keyID)
        {
          Console.WriteLine("{0}: type {1}, pressed {2}, allowInAuto {3}, target {4}", key.KeyName, key.KeyType, key.KeyPressed, key.KeyAllowInAuto, key.KeyTarget);
        }

        for (int i = first; i < args.Length; i++)
        {
          // A number of 2 selects keyID[1].
          TpsProgrammableKeys.KeyAction key = keys.keyID[int.Parse(args[i]) - 1];
          key.Mode = TpsProgrammableKeys.KeyMode.Down;
          key.ExecuteAction();
          // Only a PressRelease key gets the matching Up call; other kinds act on Down alone.
          if (key.KeyPressed == TpsProgrammableKeys.KeyPressedEnum.PressRelease)
          {
            key.Mode = TpsProgrammableKeys.KeyMode.Up;
            key.ExecuteAction();
          }
        }

        keys.WriteKeyDataToXMLFile();
        keys.Dispose();
        return 0;
      }
      catch (GeneralException e)
      {
        Console.WriteLine(e.Message);
        return 1;
      }
    }
  }
}
