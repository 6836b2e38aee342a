[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace DRAVEVIO.Robotics.Tps.Controls.Tests
{
  using DRAVEVIO.Robotics.Dcl;
  using System;
  using System.IO;
  using Keys = DRAVEVIO.Robotics.Tps.Controls.TpsProgrammableKeys;

  /// <summary>
  ///   Runs each test in its own temporary folder as the current directory, on a virtual controller
  ///   in Manual mode with Rapid mastership free.
  /// </summary>
  public abstract class TestFolder : IDisposable
  {
    private readonly string _previous = Environment.CurrentDirectory;

    protected TestFolder()
    {
      string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
      Directory.CreateDirectory(folder);
      Environment.CurrentDirectory = folder;
      using (Controller ctrl = new Controller())
      {
        ctrl.OperatingMode = Controller.OperatingModeType.Manual;
      }
    }

    /// <summary>
    ///   Runs an action and returns what it printed on standard output.
    /// </summary>
    protected static string Printed(Action action)
    {
      TextWriter previous = Console.Out;
      StringWriter output = new StringWriter();
      Console.SetOut(output);
      try
      {
        action();
      }
      finally
      {
        Console.SetOut(previous);
      }

      return output.ToString();
    }

    /// <summary>
    ///   Sets a key as the configuration screen does.
    /// </summary>
    internal static void Set(Keys.KeyAction key, Keys.ProgKeyTypeEnum type, Keys.KeyPressedEnum pressed, Keys.AllowInAutoEnum allowInAuto, string target)
    {
      key.KeyType = type;
      key.KeyPressed = pressed;
      key.KeyAllowInAuto = allowInAuto;
      key.KeyTarget = target;
    }

    public void Dispose()
    {
      string folder = Environment.CurrentDirectory;
      Environment.CurrentDirectory = this._previous;
      Directory.Delete(folder, true);
    }
  }
}
