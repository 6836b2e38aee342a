/*
 * Presses keys of a TpsProgrammableKeys set and checks what they do on the virtual controller
 * through signal values, blocked flags and printed lines. Signal state sits in a static dictionary
 * shared by all tests, so each test uses its own signal names. Mode and mastership are static too,
 * so tests that change them must leave them as the next test expects.
 */
namespace DRAVEVIO.Robotics.Tps.Controls.Tests
{
  using DRAVEVIO.Robotics.Dcl;
  using DRAVEVIO.Robotics.Dcl.IOSystem;
  using Xunit;
  using Keys = DRAVEVIO.Robotics.Tps.Controls.TpsProgrammableKeys;

  /// <summary>
  ///   Key presses acting on the virtual controller.
  /// </summary>
  public class KeyActionTests : TestFolder
  {
    /// <summary>
    /// The line Rapid prints when it resets the program pointer; its presence or absence shows
    /// whether a System key ran.
    /// </summary>
    private const string Reset = "Rapid: program pointer set to main";

    /// <summary>
    /// Opens a separate IOSystem only to read; the state returned is a copy, so it shows the signal
    /// at the moment of the call.
    /// </summary>
    private static IOSignalState Read(string signal)
    {
      using (IOSystem io = new IOSystem())
      {
        IOSignalState state;
        io.ReadSignal(new IODataInfo(DclBase.ControllerUrl, signal, IODataType.Digital, IOFilterType.AllSignals), out state);
        return state;
      }
    }

    /// <summary>
    /// The setter changes the static mode, so it holds after this instance is disposed; TestFolder
    /// puts it back to Manual for the next test.
    /// </summary>
    private static void Mode(Controller.OperatingModeType mode)
    {
      using (Controller ctrl = new Controller())
      {
        ctrl.OperatingMode = mode;
      }
    }

    [Fact]
    public void OutputKeyDrivesItsSignal()
    {
      using (Keys keys = new Keys())
      {
        Keys.KeyAction key = keys.keyID[0];
        Set(key, Keys.ProgKeyTypeEnum.Output, Keys.KeyPressedEnum.Toggle, Keys.AllowInAutoEnum.Yes, "DO_Out");
        key.ExecuteAction();
        Assert.Equal(1, Read("DO_Out").Value);
        key.ExecuteAction();
        Assert.Equal(0, Read("DO_Out").Value);
        key.KeyPressed = Keys.KeyPressedEnum.SetTo1;
        key.ExecuteAction();
        Assert.Equal(1, Read("DO_Out").Value);
        key.KeyPressed = Keys.KeyPressedEnum.SetTo0;
        key.ExecuteAction();
        Assert.Equal(0, Read("DO_Out").Value);
        key.KeyPressed = Keys.KeyPressedEnum.Pulse;
        // Pulse writes 1 and then 0, so the 1 is seen only in the printed output while the final
        // value is 0.
        Assert.Contains("DO_Out = 1", Printed(key.ExecuteAction));
        Assert.Equal(0, Read("DO_Out").Value);
        key.KeyPressed = Keys.KeyPressedEnum.PressRelease;
        key.Mode = Keys.KeyMode.Down;
        key.ExecuteAction();
        Assert.Equal(1, Read("DO_Out").Value);
        key.Mode = Keys.KeyMode.Up;
        key.ExecuteAction();
        Assert.Equal(0, Read("DO_Out").Value);
      }
    }

    [Fact]
    public void InputKeyPulsesItsSignalAndKeepsTheBlockedState()
    {
      using (IOSystem io = new IOSystem())
      using (Keys keys = new Keys())
      {
        Keys.KeyAction key = keys.keyID[1];
        Set(key, Keys.ProgKeyTypeEnum.Input, Keys.KeyPressedEnum.Toggle, Keys.AllowInAutoEnum.Yes, "DI_Free");
        io.WriteSignal(new IODataInfo(DclBase.ControllerUrl, "DI_Free", IODataType.Digital, IOFilterType.AllSignals), 1);
        // With the signal at 1, the press prints that it blocks the signal, and it ends at 0 and
        // unblocked.
        Assert.Contains("DI_Free blocked = True", Printed(key.ExecuteAction));
        Assert.Equal(0, Read("DI_Free").Value);
        Assert.False(Read("DI_Free").Blocked);

        key.KeyTarget = "DI_Blocked";
        io.BlockSignal(new IODataInfo(DclBase.ControllerUrl, "DI_Blocked", IODataType.Digital, IOFilterType.AllSignals), true);
        // A signal blocked before the press is written to 1 and stays blocked.
        Assert.Contains("DI_Blocked = 1", Printed(key.ExecuteAction));
        Assert.True(Read("DI_Blocked").Blocked);
      }
    }

    [Fact]
    public void SystemKeyMovesProgramPointerToMainUnderMastership()
    {
      using (Keys keys = new Keys())
      using (Controller other = new Controller())
      {
        Keys.KeyAction key = keys.keyID[2];
        Set(key, Keys.ProgKeyTypeEnum.System, Keys.KeyPressedEnum.Toggle, Keys.AllowInAutoEnum.Yes, string.Empty);
        string output = Printed(key.ExecuteAction);
        Assert.Contains(Reset, output);
        Assert.Contains("TafReflector: PRG_KEYS RESET_PP", output);
        Assert.Contains("Rapid mastership freed", output);

        // Once another instance holds Rapid mastership, the press must throw without resetting the
        // pointer or freeing anything.
        other.RequestMaster(MastershipResource.Rapid);
        try
        {
          output = Printed(() => Assert.Throws<GeneralException>(() => key.ExecuteAction()));
          Assert.DoesNotContain(Reset, output);
          Assert.DoesNotContain("freed", output);
        }
        finally
        {
          // Frees mastership even when an assert fails, since the holder is static and TestFolder
          // does not reset it.
          other.ReleaseMaster(MastershipResource.Rapid);
        }
      }
    }

    [Fact]
    public void NoneKeyAndOutputKeyInAutoDoNothing()
    {
      using (Keys keys = new Keys())
      {
        Keys.KeyAction key = keys.keyID[3];
        Set(key, Keys.ProgKeyTypeEnum.None, Keys.KeyPressedEnum.SetTo1, Keys.AllowInAutoEnum.Yes, "DO_Idle");
        Assert.Equal(string.Empty, Printed(key.ExecuteAction));
        key.KeyType = Keys.ProgKeyTypeEnum.Output;
        // Even with the key allowed in Auto, an Output key does nothing in Auto and leaves DO_Idle
        // at 0.
        Mode(Controller.OperatingModeType.Auto);
        Assert.Equal(string.Empty, Printed(key.ExecuteAction));
        Assert.Equal(0, Read("DO_Idle").Value);
      }
    }

    [Fact]
    public void AllowInAutoNoStopsSystemKeyOnlyInAuto()
    {
      using (Keys keys = new Keys())
      {
        Keys.KeyAction key = keys.keyID[0];
        Set(key, Keys.ProgKeyTypeEnum.System, Keys.KeyPressedEnum.Toggle, Keys.AllowInAutoEnum.No, string.Empty);
        Assert.Contains(Reset, Printed(key.ExecuteAction));
        Mode(Controller.OperatingModeType.Auto);
        // AllowInAuto No stops the System key only in Auto; switching to Yes lets it run in Auto.
        Assert.Equal(string.Empty, Printed(key.ExecuteAction));
        key.KeyAllowInAuto = Keys.AllowInAutoEnum.Yes;
        Assert.Contains(Reset, Printed(key.ExecuteAction));
      }
    }

    [Fact]
    public void KeyPressedAfterDisposeFails()
    {
      Keys keys = new Keys();
      Set(keys.keyID[0], Keys.ProgKeyTypeEnum.Output, Keys.KeyPressedEnum.SetTo1, Keys.AllowInAutoEnum.Yes, "DO_Late");
      keys.Dispose();
      Assert.True(keys.IsDisposed);
      // After Dispose, a press throws GeneralException and DO_Late stays at its first-use value of
      // 0.
      Assert.Throws<GeneralException>(() => keys.keyID[0].ExecuteAction());
      Assert.Equal(0, Read("DO_Late").Value);
    }
  }
}
