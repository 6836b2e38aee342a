/*
 * Writes FPSystemSettings.xml into the test's own current folder, builds a TpsProgrammableKeys set
 * and checks each key's loaded values. It also saves keys and reads the file back through
 * TpsFPSystemSettings. Key N maps to a section named "Programmable Key_N" with the properties
 * type, pressed, allowInAuto and target, and keyID is zero-based, so Key_1 is keyID[0]. The tests
 * pin down how System keys store their pressed kind under other names, which values fall back to
 * defaults, and what a broken file does.
 */
namespace DRAVEVIO.Robotics.Tps.Controls.Tests
{
  using DRAVEVIO.Robotics.Dcl;
  using DRAVEVIO.Robotics.Tps.Settings;
  using System.IO;
  using Xunit;
  using Keys = DRAVEVIO.Robotics.Tps.Controls.TpsProgrammableKeys;

  /// <summary>
  ///   Loading and saving the keys through the settings file.
  /// </summary>
  public class SettingsTests : TestFolder
  {
    /// <summary>
    /// Builds one key's section; key is the 1-based number in the section name.
    /// </summary>
    private static string Section(int key, string type, string pressed, string allowInAuto, string target)
    {
      return string.Format(
        "<Section name=\"Programmable Key_{0}\"><Property name=\"type\" value=\"{1}\" /><Property name=\"pressed\" value=\"{2}\" />"
        + "<Property name=\"allowInAuto\" value=\"{3}\" /><Property name=\"target\" value=\"{4}\" /></Section>",
        key, type, pressed, allowInAuto, target);
    }

    private static void AssertKey(Keys.KeyAction key, Keys.ProgKeyNameEnum name, Keys.ProgKeyTypeEnum type, Keys.KeyPressedEnum pressed, Keys.AllowInAutoEnum allowInAuto, string target)
    {
      Assert.Equal(name, key.KeyName);
      Assert.Equal(type, key.KeyType);
      Assert.Equal(pressed, key.KeyPressed);
      Assert.Equal(allowInAuto, key.KeyAllowInAuto);
      Assert.Equal(target, key.KeyTarget);
    }

    [Fact]
    public void LoadsEachKeyFromItsSection()
    {
      File.WriteAllText("FPSystemSettings.xml", "<FPSystemSettings>"
        + Section(1, "Output", "Toggle", "No", "DO_1") + Section(2, "Input", "", "Yes", "DI_1")
        + Section(3, "System", "MovePPToMain", "No", "") + Section(4, "System", "MovePPToServiceRoutine", "Yes", "Service")
        + "</FPSystemSettings>");
      using (Keys keys = new Keys())
      {
        AssertKey(keys.keyID[0], Keys.ProgKeyNameEnum.Key_1, Keys.ProgKeyTypeEnum.Output, Keys.KeyPressedEnum.Toggle, Keys.AllowInAutoEnum.No, "DO_1");
        // An empty pressed value loads as Toggle.
        AssertKey(keys.keyID[1], Keys.ProgKeyNameEnum.Key_2, Keys.ProgKeyTypeEnum.Input, Keys.KeyPressedEnum.Toggle, Keys.AllowInAutoEnum.Yes, "DI_1");
        // For System keys the pressed names map: MovePPToMain loads as Toggle and
        // MovePPToServiceRoutine as SetTo1.
        AssertKey(keys.keyID[2], Keys.ProgKeyNameEnum.Key_3, Keys.ProgKeyTypeEnum.System, Keys.KeyPressedEnum.Toggle, Keys.AllowInAutoEnum.No, "");
        AssertKey(keys.keyID[3], Keys.ProgKeyNameEnum.Key_4, Keys.ProgKeyTypeEnum.System, Keys.KeyPressedEnum.SetTo1, Keys.AllowInAutoEnum.Yes, "Service");
      }
    }

    [Fact]
    public void UnknownOrMissingValuesFallBackToDefaults()
    {
      File.WriteAllText("FPSystemSettings.xml", "<FPSystemSettings>" + Section(2, "Bogus", "Bogus", "Maybe", "DO_9") + "</FPSystemSettings>");
      using (Keys keys = new Keys())
      {
        // Unknown type, pressed and allowInAuto values load as None, Toggle and Yes, while the
        // target is kept as written.
        AssertKey(keys.keyID[1], Keys.ProgKeyNameEnum.Key_2, Keys.ProgKeyTypeEnum.None, Keys.KeyPressedEnum.Toggle, Keys.AllowInAutoEnum.Yes, "DO_9");
      }

      File.Delete("FPSystemSettings.xml");
      using (Keys keys = new Keys())
      {
        for (int i = 0; i < 4; i++)
        {
          // With no file every key gets these defaults; the cast relies on ProgKeyNameEnum values
          // 0 to 3 being Key_1 to Key_4.
          AssertKey(keys.keyID[i], (Keys.ProgKeyNameEnum)i, Keys.ProgKeyTypeEnum.None, Keys.KeyPressedEnum.Toggle, Keys.AllowInAutoEnum.Yes, "");
        }
      }
    }

    [Fact]
    public void SavesEachKeyAndLoadsItBack()
    {
      using (Keys keys = new Keys())
      {
        Set(keys.keyID[0], Keys.ProgKeyTypeEnum.System, Keys.KeyPressedEnum.Toggle, Keys.AllowInAutoEnum.No, "Ignored");
        Set(keys.keyID[1], Keys.ProgKeyTypeEnum.System, Keys.KeyPressedEnum.SetTo1, Keys.AllowInAutoEnum.Yes, "Service");
        Set(keys.keyID[2], Keys.ProgKeyTypeEnum.Input, Keys.KeyPressedEnum.Pulse, Keys.AllowInAutoEnum.No, "DI_2");
        Set(keys.keyID[3], Keys.ProgKeyTypeEnum.Output, Keys.KeyPressedEnum.Pulse, Keys.AllowInAutoEnum.Yes, "DO_2");
        keys.WriteKeyDataToXMLFile();
      }

      // An empty name opens FPSystemSettings.xml in the current directory, the file the keys just
      // wrote.
      TpsFPSystemSettings settings = new TpsFPSystemSettings(string.Empty);
      Assert.Equal("MovePPToMain", settings.GetProperty("Programmable Key_1", "pressed"));
      // A System Toggle key is saved as MovePPToMain with an empty target, so its "Ignored" target
      // is dropped, while key 2 keeps "Service" on reload.
      Assert.Equal("", settings.GetProperty("Programmable Key_1", "target"));
      Assert.Equal("MovePPToServiceRoutine", settings.GetProperty("Programmable Key_2", "pressed"));
      // An Input key saves an empty pressed value, so its Pulse comes back as Toggle below.
      Assert.Equal("", settings.GetProperty("Programmable Key_3", "pressed"));
      Assert.Equal("Pulse", settings.GetProperty("Programmable Key_4", "pressed"));
      Assert.Equal("No", settings.GetProperty("Programmable Key_3", "allowInAuto"));
      using (Keys keys = new Keys())
      {
        AssertKey(keys.keyID[0], Keys.ProgKeyNameEnum.Key_1, Keys.ProgKeyTypeEnum.System, Keys.KeyPressedEnum.Toggle, Keys.AllowInAutoEnum.No, "");
        AssertKey(keys.keyID[1], Keys.ProgKeyNameEnum.Key_2, Keys.ProgKeyTypeEnum.System, Keys.KeyPressedEnum.SetTo1, Keys.AllowInAutoEnum.Yes, "Service");
        AssertKey(keys.keyID[2], Keys.ProgKeyNameEnum.Key_3, Keys.ProgKeyTypeEnum.Input, Keys.KeyPressedEnum.Toggle, Keys.AllowInAutoEnum.No, "DI_2");
        AssertKey(keys.keyID[3], Keys.ProgKeyNameEnum.Key_4, Keys.ProgKeyTypeEnum.Output, Keys.KeyPressedEnum.Pulse, Keys.AllowInAutoEnum.Yes, "DO_2");
      }
    }

    [Fact]
    public void MalformedSettingsFileFailsTheControl()
    {
      File.WriteAllText("FPSystemSettings.xml", "<FPSystemSettings><Section name=");
      // Truncated XML must surface as GeneralException itself, since Assert.Throws matches the
      // exact type.
      Assert.Throws<GeneralException>(() => new Keys());
    }
  }
}
