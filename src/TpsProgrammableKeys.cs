namespace DRAVEVIO.Robotics.Tps.Controls
{
  using DRAVEVIO.Robotics.Dcl;
  using DRAVEVIO.Robotics.Dcl.IOSystem;
  using DRAVEVIO.Robotics.Dcl.Rapid;
  using DRAVEVIO.Robotics.Tps.Settings;
  using DRAVEVIO.Robotics.Tps.Windows.Forms;
  using DRAVEVIO.Robotics.WinCore.TPAppFwkRuntime;
  using System;
  using System.Windows.Forms;

  /// <summary>
  ///   Main class.
  /// </summary>
  internal class TpsProgrammableKeys : TpsControl
  {
    /// <summary>
    ///   Var.
    /// </summary>
    private IOSystem _dclIO;

    /// <summary>
    ///   Var.
    /// </summary>
    private Controller _ctrl;

    /// <summary>
    ///   Var.
    /// </summary>
    private Rapid _rpd;

    /// <summary>
    ///   Var.
    /// </summary>
    private TpsFPSystemSettings tpsFPSystemSettings;

    /// <summary>
    /// specifies the Programmable key.
    /// </summary>
    internal KeyAction[] keyID;

    /// <summary>
    ///   Initializes a new instance of the <see cref="TpsProgrammableKeys" /> class.
    /// </summary>
    public TpsProgrammableKeys()
    {
      try
      {
        this.tpsFPSystemSettings = new TpsFPSystemSettings(String.Empty);
        this._dclIO = new IOSystem();
        this._ctrl = new Controller();
        this._rpd = new Rapid();
        // Exactly four keys exist, and every loop in this class assumes indexes 0 to 3.
        this.keyID = new KeyAction[4];
        for (int i = 0; i < 4; i++)
        {
          // All four keys share the same Rapid, IOSystem and Controller instances owned by this
          // control.
          this.keyID[i] = new KeyAction(this._rpd, this._dclIO, this._ctrl);
        }

        // The keys are loaded only after all four KeyAction objects exist, because loading writes
        // into each one.
        this.GetKeyDataFromXMLFile();
      }
      catch (GeneralException e)
      {
        // GeneralException is passed on through ReThrowException, while any other exception goes
        // to GenerateException.
        ExceptionHelp.ReThrowException(this, "TpsProgrammableKeys", e);
      }
      catch (Exception e)
      {
        ExceptionHelp.GenerateException(this, "TpsProgrammableKeys", e);
      }
    }

    /// <summary>
    ///   Dispose the object.
    /// </summary>
    /// <param name="disposing">Value.</param>
    protected override void Dispose(bool disposing)
    {
      try
      {
        if (!this.IsDisposed)
        {
          if (disposing)
          {
            // These objects are shared with every KeyAction in keyID, and those keys keep their
            // references after this point.
            if (null != this._rpd)
            {
              this._rpd.Dispose();
            }

            this._rpd = null;
            if (null != this._dclIO)
            {
              this._dclIO.Dispose();
            }

            this._dclIO = null;
            if (null != this._ctrl)
            {
              this._ctrl.Dispose();
            }

            this._ctrl = null;
          }
        }

        // The base class is disposed whether or not disposing is true.
        base.Dispose(disposing);
      }
      catch (Exception e)
      {
        ExceptionHelp.GenerateException(this, "Dispose", e);
      }
    }

    /// <summary>
    /// Gets Key Data from XML File.
    /// </summary>
    public void GetKeyDataFromXMLFile()
    {
      try
      {
        for (int i = 0; i <= 3; i++)
        {
          // The settings section is "Programmable Key_n", while the enum name is "Key_n". n runs
          // from 1 to 4, so array index 0 holds Key_1.
          string section = String.Format("Programmable Key_{0}", (i + 1));
          string keyName = String.Format("Key_{0}", (i + 1));
          this.keyID[i].KeyName = this.keyID[i].StringToProgKeyNameEnum(keyName);
          // Each converter returns its default for an unknown or missing value. Type falls back to
          // None, pressed to Toggle and allowInAuto to Yes.
          this.keyID[i].KeyType = this.keyID[i].StringToProgKeyTypeEnum(this.tpsFPSystemSettings.GetProperty(section, "type"));
          this.keyID[i].KeyAllowInAuto = this.keyID[i].StringToAllowInAutoEnum(this.tpsFPSystemSettings.GetProperty(section, "allowInAuto"));
          this.keyID[i].KeyPressed = this.keyID[i].StringToProgKeyPressedEnum(this.tpsFPSystemSettings.GetProperty(section, "pressed"));
          this.keyID[i].KeyTarget = this.tpsFPSystemSettings.GetProperty(section, "target");
        }
      }
      catch (Exception e)
      {
        ExceptionHelp.GenerateException(this, "GetKeyDataFromXMLFile", e);
      }
    }
    #region  xml

    /// <summary>
    /// Writes the key data to XML file.
    /// </summary>
    public void WriteKeyDataToXMLFile()
    {
      try
      {
        for (int i = 0; i <= 3; i++)
        {
          // KeyName is Key_1 to Key_4 after loading, so this produces the same section names that
          // GetKeyDataFromXMLFile reads, for example "Programmable Key_1".
          string section = String.Format("Programmable {0}", this.keyID[i].KeyName);
          this.tpsFPSystemSettings.SetProperty(section, "type", this.keyID[i].KeyType.ToString());
          this.tpsFPSystemSettings.SetProperty(section, "allowInAuto", this.keyID[i].KeyAllowInAuto.ToString());
          if (this.keyID[i].KeyType == ProgKeyTypeEnum.System)
          {
            // System keys keep their action in the low KeyPressed values, so the stored name is
            // shifted up by five. Toggle (0) is written as MovePPToMain (5) and SetTo1 (1) as
            // MovePPToServiceRoutine (6). StringToProgKeyPressedEnum maps those names back to
            // Toggle and SetTo1 on load, so the offset and that mapping must change together.
            KeyPressedEnum prkpressed = this.keyID[i].KeyPressed + (int)KeyPressedEnum.MovePPToMain;
            this.tpsFPSystemSettings.SetProperty(section, "pressed", prkpressed.ToString());
          }
          else if ((this.keyID[i].KeyType == ProgKeyTypeEnum.None) || (this.keyID[i].KeyType == ProgKeyTypeEnum.Input))
          {
            // None and Input keys have no pressed action, so an empty value is stored.
            this.tpsFPSystemSettings.SetProperty(section, "pressed", string.Empty);
          }
          else
          {
            this.tpsFPSystemSettings.SetProperty(section, "pressed", this.keyID[i].KeyPressed.ToString());
          }

          // KeyPressed Toggle is, for a System key, the MovePPToMain action. That action has no
          // target, so the target is stored empty.
          if ((this.keyID[i].KeyPressed == KeyPressedEnum.Toggle) && (this.keyID[i].KeyType == ProgKeyTypeEnum.System))
          {
            this.tpsFPSystemSettings.SetProperty(section, "target", string.Empty);
          }
          else
          {
            this.tpsFPSystemSettings.SetProperty(section, "target", this.keyID[i].KeyTarget);
          }
        }

        // The settings are persisted once, after all four keys are set.
        this.tpsFPSystemSettings.StoreSettings();
      }
      catch (Exception e)
      {
        ExceptionHelp.GenerateException(this, "WriteKeyDataToXMLFile", e);
      }
    }
    #endregion

    /// <summary>
    /// internal Class KeyAction: Used to Read and Write Programmable Keys.
    /// </summary>
    internal class KeyAction
    {
      /// <summary>
      /// keyType variable.
      /// </summary>
      private ProgKeyTypeEnum _keyType;

      /// <summary>
      /// keyName variable.
      /// </summary>
      private ProgKeyNameEnum _keyName;

      /// <summary>
      /// keyallowInAuto variable.
      /// </summary>
      private AllowInAutoEnum _keyAllowInAuto;

      /// <summary>
      /// key pressed variable.
      /// </summary>
      private KeyPressedEnum _keyPressed;

      /// <summary>
      /// key target variable.
      /// </summary>
      private string _keyTarget;

      /// <summary>
      /// Mode with which Keys are Configured.
      /// </summary>
      private KeyMode _mode;

      private IOSystem _dclIO;
       
    /// <summary>
    ///   _ctrl variable.
    /// </summary>
    private Controller _ctrl;

    /// <summary>
    ///   _rpd variable.
    /// </summary>
    private Rapid _rpd;

      /// <summary>
      /// Return the keyType Enumeration.
      /// </summary>
      /// <value>value of the enumeration.</value>
      public ProgKeyTypeEnum KeyType
      {
        get { return this._keyType; }

        set { this._keyType = value; }
      }
      /// <summary>
      /// Return the KeyName Enumeration.
      /// </summary>
      /// <value>value of the enumeration.</value>
      public ProgKeyNameEnum KeyName
      {
        get { return this._keyName; }

        set { this._keyName = value; }
      }

      /// <summary>
      /// Return the KeyAllowInAuto Enumeration.
      /// </summary>
      /// <value>value of the enumeration.</value>
      public AllowInAutoEnum KeyAllowInAuto
      {
        get { return this._keyAllowInAuto; }

        set { this._keyAllowInAuto = value; }
      }

      /// <summary>
      /// Return the keyPressed Enumeration.
      /// </summary>
      /// <value>value of the enumeration.</value>
      public KeyPressedEnum KeyPressed
      {
        get { return this._keyPressed; }

        set { this._keyPressed = value; }
      }

      /// <summary>
      /// Return the Key Mode Enumeration.
      /// </summary>
      /// <value>value of the enumeration.</value>
      public KeyMode Mode
      {
        get { return this._mode; }

        set { this._mode = value; }
      }
      /// <summary>
      /// Return the keyTarget.
      /// </summary>
      /// <value>value of key target or moduler name.</value>
      public string KeyTarget
      {
        get { return this._keyTarget; }

        set { this._keyTarget = value; }
      }

      /// <summary>
      /// Constructor.
      /// </summary>
      /// <param name="rpd">Rapid Object.</param>
      /// <param name="IOsys">IO System Object.</param>
      /// <param name="ctrl">Controller Object.</param>
      public KeyAction(Rapid rpd, IOSystem IOsys, Controller ctrl)
      {
        try
        {
          this._ctrl = ctrl;
          this._dclIO = IOsys;
          this._rpd = rpd;
          this._keyName = ProgKeyNameEnum.Key_undef;
          this._keyType = ProgKeyTypeEnum.None;
          this._keyAllowInAuto = AllowInAutoEnum.No;
          // These defaults apply until GetKeyDataFromXMLFile overwrites them.
          this._keyPressed = KeyPressedEnum.Toggle;
          this._keyTarget = "noTarget";
          this._mode = KeyMode.Up;
        }
        catch (Exception e)
        {
          ExceptionHelp.GenerateException(this, "KeyAction", e);
        }
      }

      /// <summary>
      /// Change String to ProgKeyName Enum.
      /// </summary>
      /// <param name="kname">string for the ProgKeyName.</param>
      /// <returns>ProgKeyName Enumeration</returns>
      public ProgKeyNameEnum StringToProgKeyNameEnum(string kname)
      {
        // Any string other than Key_1 to Key_4 yields Key_undef.
        ProgKeyNameEnum prkname = ProgKeyNameEnum.Key_undef;
        try
        {
          switch (kname)
          {
            case "Key_1":
              prkname = ProgKeyNameEnum.Key_1;
              break;
            case "Key_2":
              prkname = ProgKeyNameEnum.Key_2;
              break;
            case "Key_3":
              prkname = ProgKeyNameEnum.Key_3;
              break;
            case "Key_4":
              prkname = ProgKeyNameEnum.Key_4;
              break;
          }
        }
        catch (Exception e)
        {
          ExceptionHelp.GenerateException(this, "StringToProgKeyNameEnum", e);
        }

        return prkname;
      }

      /// <summary>
      /// Change the String to ProgKeyType Enum.
      /// </summary>
      /// <param name="ktype">String for the ProgKeyType.</param>
      /// <returns>ProgKeyType Enumeration.</returns>
      public ProgKeyTypeEnum StringToProgKeyTypeEnum(string ktype)
      {
        // An unrecognised type string leaves the key as None, so it performs no action.
        ProgKeyTypeEnum prktype = ProgKeyTypeEnum.None;
        try
        {
          switch (ktype)
          {
            case "None":
              prktype = ProgKeyTypeEnum.None;
              break;
            case "Input":
              prktype = ProgKeyTypeEnum.Input;
              break;
            case "Output":
              prktype = ProgKeyTypeEnum.Output;
              break;
            case "System":
              prktype = ProgKeyTypeEnum.System;
              break;
          }
        }
        catch (Exception e)
        {
          ExceptionHelp.GenerateException(this, "StringToProgKeyTypeEnum", e);
        }

        return prktype;
      }

      /// <summary>
      /// Converts String to KeyPressed Enum.
      /// </summary>
      /// <param name="kpressed">String for the KeyPressed.</param>
      /// <returns>KeyPressed enumeration.</returns>
      public KeyPressedEnum StringToProgKeyPressedEnum(string kpressed)
      {
        // An unrecognised string yields Toggle.
        KeyPressedEnum prkpressed = KeyPressedEnum.Toggle;
        try
        {
          switch (kpressed)
          {
            case "Toggle":
              prkpressed = KeyPressedEnum.Toggle;
              break;
            case "SetTo1":
              prkpressed = KeyPressedEnum.SetTo1;
              break;
            case "SetTo0":
              prkpressed = KeyPressedEnum.SetTo0;
              break;
            case "PressRelease":
              prkpressed = KeyPressedEnum.PressRelease;
              break;
            case "Pulse":
              prkpressed = KeyPressedEnum.Pulse;
              break;
            // A System key is saved with the shifted name (see WriteKeyDataToXMLFile).
            // MovePPToMain is read back as Toggle, which is the value ExecuteAction checks to
            // reset the program pointer.
            case "MovePPToMain":
              prkpressed = KeyPressedEnum.Toggle;
              break;
            // MovePPToServiceRoutine is read back as SetTo1, the unshifted value of a System key.
            case "MovePPToServiceRoutine":
              prkpressed = KeyPressedEnum.SetTo1;
              break; 
          }
        }
        catch (Exception e)
        {
          ExceptionHelp.GenerateException(this, "StringToProgKeyPressedEnum", e);
        }

        return prkpressed;
      }

      /// <summary>
      /// Converts the string to allow in auto enum.
      /// </summary>
      /// <param name="kallowInAuto">String for the AllowInAuto.</param>
      /// <returns>AllowInAutoEnum.</returns>
      public AllowInAutoEnum StringToAllowInAutoEnum(string kallowInAuto)
      {
        // The fallback for an unrecognised value is Yes, although a new KeyAction starts with No.
        AllowInAutoEnum prkAllowInAuto = AllowInAutoEnum.Yes;
        try
        {
          switch (kallowInAuto)
          {
            case "Yes":
              prkAllowInAuto = AllowInAutoEnum.Yes;
              break;
            case "No":
              prkAllowInAuto = AllowInAutoEnum.No;
              break;
          }
        }
        catch (Exception e)
        {
          ExceptionHelp.GenerateException(this, "StringToAllowInAutoEnum", e);
        }

        return prkAllowInAuto;
      }

      /// <summary>
      /// Execute Action as specified by the Key.
      /// </summary>
      public void ExecuteAction()
      {
        try
        {
          // The operating mode is read once, so the whole action runs under the mode seen at the
          // start.
          Controller.OperatingModeType opMode = this._ctrl.OperatingMode;
          string datapath = DclBase.ControllerUrl + "/IOSYSTEM/IOSIGNALS";
          // In Auto mode, Input and Output keys never act, whatever their allowInAuto setting.
          if (opMode == Controller.OperatingModeType.Auto)
          {
            if (this.KeyType == ProgKeyTypeEnum.Input || this.KeyType == ProgKeyTypeEnum.Output)
            {
              return;
            }
          }

          // The action runs unless the mode is Auto and allowInAuto is No.
          if (opMode != Controller.OperatingModeType.Auto || this.KeyAllowInAuto != AllowInAutoEnum.No)
          {
            if (this.KeyType != ProgKeyTypeEnum.None)
            {
              if (this.KeyType == ProgKeyTypeEnum.Input)
              {
                // The Input filter is AllSignals, while the Output branch uses the Outputs filter.
                IODataInfo iodata = new IODataInfo(datapath, this.KeyTarget, IODataType.Digital, IOFilterType.AllSignals);
                IOSignalState state;
                this._dclIO.ReadSignal(iodata, out state);
                // The signal is blocked before the pulse and unblocked afterwards only if it was
                // unblocked at the start. A signal the user had already blocked stays blocked.
                if (state.Blocked == false)
                {
                  this._dclIO.BlockSignal(iodata, true);
                }
                // Writing 1 then 0 produces a single pulse on the input and leaves it at 0.
                this._dclIO.WriteSignal(iodata, 1);
                this._dclIO.WriteSignal(iodata, 0);
                if (state.Blocked == false)
                {
                  this._dclIO.BlockSignal(iodata, false);
                }
              }
              else if (this.KeyType == ProgKeyTypeEnum.Output)
              {
                IODataInfo iodata = new IODataInfo(datapath, this.KeyTarget, IODataType.Digital, IOFilterType.Outputs);
                switch (this.KeyPressed)
                {
                  case KeyPressedEnum.Toggle:
                    this._dclIO.WriteSignalInvert(iodata);
                    break;
                  case KeyPressedEnum.PressRelease:
                    // Mode must be set by the caller before each call: Down drives the output to 1
                    // and Up drives it to 0. The constructor starts with Up.
                    if (this.Mode == KeyMode.Down)
                    {
                      this._dclIO.WriteSignal(iodata, 1);
                    }
                    else
                    {
                      this._dclIO.WriteSignal(iodata, 0);
                    }

                    break;
                  case KeyPressedEnum.SetTo0:
                    this._dclIO.WriteSignal(iodata, 0);
                    break;
                  case KeyPressedEnum.SetTo1:
                    this._dclIO.WriteSignal(iodata, 1);
                    break;
                  case KeyPressedEnum.Pulse:
                    this._dclIO.WriteSignalPulse(iodata);
                    break;
                }
              }
              else if (this.KeyType == ProgKeyTypeEnum.System && this.KeyPressed == KeyPressedEnum.Toggle)
              {
                // Set only after RequestMaster returns, so the finally block releases Rapid
                // mastership only when it was actually obtained.
                bool masterAcquired = false;
                try
                {
                  this._ctrl.RequestMaster(MastershipResource.Rapid);
                  masterAcquired = true;
                  // A separate Rapid instance is created for the reset and disposed right after
                  // it, rather than using the shared _rpd.
                  using (Rapid rpdservice = new Rapid())
                  {
                    rpdservice.ResetPCP();
                  }

                  // Announces the program pointer reset to other parts of the application through
                  // the TAF reflector.
                  TafReflectionMessage mmsg = new TafReflectionMessage("PRG_KEYS", "RESET_PP");
                  mmsg.Data = string.Empty;
                  TafReflector.SendTafReflectorMessage(mmsg);
                }
                catch (GeneralException e)
                {
                  // The inner handlers report the exception first. The finally block then releases
                  // mastership before the exception reaches the outer handlers.
                  ExceptionHelp.ReThrowException(this, "UserLevelActive MovePPToMain", e);
                }
                catch (Exception e)
                {
                  ExceptionHelp.GenerateException(this, "UserLevelActive MovePPToMain", e);
                }
                finally
                {
                  if (masterAcquired)
                  {
                    this._ctrl.ReleaseMaster(MastershipResource.Rapid);
                  }
                }
              }
            }
          }
        }
        catch (GeneralException e)
        {
          ExceptionHelp.ReThrowException(this, "UserLevelActive", e);
        }
        catch (Exception e)
        {
          ExceptionHelp.GenerateException(this, "UserLevelActive", e);
        }
      }
    }

    /// <summary>
    /// Enumeration for the ProKeyName.
    /// </summary>
    public enum ProgKeyNameEnum
    {
      /// <summary>
      /// Programmable Key 1.
      /// </summary>
      Key_1,

      /// <summary>
      /// Programmable Key 2
      /// </summary>
      Key_2,

      /// <summary>
      /// Programmable Key 3.
      /// </summary>
      Key_3,

      /// <summary>
      /// Programmable Key 4.
      /// </summary>
      Key_4,

      /// <summary>
      /// Null.
      /// </summary>
      Key_undef
    };

    /// <summary>
    /// Enumeration for the ProKeyType.
    /// </summary>
    public enum ProgKeyTypeEnum
    {
      /// <summary>
      /// For None.
      /// </summary>
      None,

      /// <summary>
      /// For Input.
      /// </summary>
      Input,

      /// <summary>
      ///  For Output.
      /// </summary>
      Output,

      /// <summary>
      /// For System.
      /// </summary>
      System
    };

    /// <summary>
    /// Enumeration for KeyPressed.
    /// </summary>
    public enum KeyPressedEnum
    {
      /// <summary>
      /// Toggle Value.
      /// </summary>
      Toggle,

      /// <summary>
      /// Set Value to 1.
      /// </summary>
      SetTo1,

      /// <summary>
      ///  Set Value to 0.
      /// </summary>
      SetTo0,

      /// <summary>
      /// Press Release.
      /// </summary>
      PressRelease,

      /// <summary>
      /// Pulse.
      /// </summary>
      Pulse,

      /// <summary>
      /// Move PP to Main.
      /// </summary>
      MovePPToMain,

      /// <summary>
      /// Move PP to Service Routine.
      /// </summary>
      MovePPToServiceRoutine
    };

    /// <summary>
    /// KeyPressedSysEnum Enumeration.
    /// </summary>
    public enum KeyPressedSysEnum
    {
      /// <summary>
      /// to main.
      /// </summary>
      MovePPToMain,

      /// <summary>
      /// To Service Routine.
      /// </summary>
      MovePPToServiceRoutine,
    }

    /// <summary>
    /// Enumeration for AllowInAuto.
    /// </summary>
    public enum AllowInAutoEnum
    {
      /// <summary>
      /// Yes for AllowInauto.
      /// </summary>
      Yes,

      /// <summary>
      /// No For AllowInAuto.
      /// </summary>
      No,
    }

    /// <summary>
    /// Enumeration for KeyMode.
    /// </summary>
    public enum KeyMode
    {
      /// <summary>
      /// For Down.
      /// </summary>
      Down,

      /// <summary>
      /// For Up.
      /// </summary>
      Up
    };
  }
}
