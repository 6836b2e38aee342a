// Stand-in for the robot controller library (DRAVEVIO.Robotics.Dcl): the controller is a device, so
// this is one virtual controller held in memory and shared by every instance.
namespace DRAVEVIO.Robotics.Dcl
{
  using System;

  /// <summary>
  ///   What the controller library throws.
  /// </summary>
  public class GeneralException : Exception
  {
    /// <summary>
    ///   Initializes a new instance of the <see cref="GeneralException" /> class.
    /// </summary>
    /// <param name="message">Message.</param>
    public GeneralException(string message)
      : base(message)
    {
    }

    /// <summary>
    ///   Initializes a new instance of the <see cref="GeneralException" /> class.
    /// </summary>
    /// <param name="message">Message.</param>
    /// <param name="inner">Inner exception.</param>
    public GeneralException(string message, Exception inner)
      : base(message, inner)
    {
    }
  }

  /// <summary>
  ///   Resources whose mastership can be requested.
  /// </summary>
  public enum MastershipResource
  {
    /// <summary>
    ///   The Rapid domain.
    /// </summary>
    Rapid
  }

  /// <summary>
  ///   Base of Controller, IOSystem and Rapid.
  /// </summary>
  public class DclBase : IDisposable
  {
    /// <summary>
    ///   Var.
    /// </summary>
    private bool _disposed;

    /// <summary>
    ///   Gets the name of the one local virtual controller.
    /// </summary>
    public static string ControllerUrl
    {
      get { return "/localhost/virtual"; }
    }

    /// <summary>
    ///   Marks the object disposed.
    /// </summary>
    public void Dispose()
    {
      this._disposed = true;
    }

    /// <summary>
    ///   Throws when the object is disposed.
    /// </summary>
    protected void CheckDisposed()
    {
      if (this._disposed)
      {
        throw new ObjectDisposedException(this.GetType().Name);
      }
    }
  }

  /// <summary>
  ///   The virtual controller.
  /// </summary>
  public class Controller : DclBase
  {
    /// <summary>
    ///   The mode key switch, one for all instances.
    /// </summary>
    private static OperatingModeType _operatingMode = OperatingModeType.Manual;

    /// <summary>
    ///   The instance that holds Rapid mastership, or null.
    /// </summary>
    private static Controller _rapidMaster;

    /// <summary>
    ///   Operating modes.
    /// </summary>
    public enum OperatingModeType
    {
      /// <summary>
      ///   Automatic.
      /// </summary>
      Auto,

      /// <summary>
      ///   Manual.
      /// </summary>
      Manual
    }

    /// <summary>
    ///   Gets a value indicating whether any instance holds Rapid mastership.
    /// </summary>
    internal static bool RapidMasterHeld
    {
      get { return null != _rapidMaster; }
    }

    /// <summary>
    ///   Gets or sets the operating mode; the setter stands for the mode key switch.
    /// </summary>
    public OperatingModeType OperatingMode
    {
      get
      {
        this.CheckDisposed();
        return _operatingMode;
      }

      set
      {
        this.CheckDisposed();
        _operatingMode = value;
        Console.WriteLine("Controller: operating mode {0}", value);
      }
    }

    /// <summary>
    ///   Takes mastership for this instance.
    /// </summary>
    /// <param name="resource">The resource.</param>
    public void RequestMaster(MastershipResource resource)
    {
      this.CheckDisposed();
      if (null != _rapidMaster && this != _rapidMaster)
      {
        throw new GeneralException("Rapid mastership is held by another client");
      }

      _rapidMaster = this;
      Console.WriteLine("Controller: {0} mastership taken", resource);
    }

    /// <summary>
    ///   Frees mastership where this instance holds it.
    /// </summary>
    /// <param name="resource">The resource.</param>
    public void ReleaseMaster(MastershipResource resource)
    {
      this.CheckDisposed();
      if (this == _rapidMaster)
      {
        _rapidMaster = null;
        Console.WriteLine("Controller: {0} mastership freed", resource);
      }
    }
  }
}
