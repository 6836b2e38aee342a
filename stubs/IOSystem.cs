// Stand-in for the controller library's I/O system (DRAVEVIO.Robotics.Dcl.IOSystem): digital signals
// of the one virtual controller, held in memory by name.
namespace DRAVEVIO.Robotics.Dcl.IOSystem
{
  using System;
  using System.Collections.Generic;

  /// <summary>
  ///   Signal data types.
  /// </summary>
  public enum IODataType
  {
    /// <summary>
    ///   Digital signal.
    /// </summary>
    Digital
  }

  /// <summary>
  ///   Signal filters.
  /// </summary>
  public enum IOFilterType
  {
    /// <summary>
    ///   All signals.
    /// </summary>
    AllSignals,

    /// <summary>
    ///   Outputs only.
    /// </summary>
    Outputs
  }

  /// <summary>
  ///   Names one signal.
  /// </summary>
  public class IODataInfo
  {
    /// <summary>
    ///   Initializes a new instance of the <see cref="IODataInfo" /> class.
    /// </summary>
    /// <param name="path">Path of the signals.</param>
    /// <param name="name">Signal name.</param>
    /// <param name="type">Data type.</param>
    /// <param name="filter">Filter.</param>
    public IODataInfo(string path, string name, IODataType type, IOFilterType filter)
    {
      this.Name = name;
    }

    /// <summary>
    ///   Gets the signal name.
    /// </summary>
    public string Name { get; private set; }
  }

  /// <summary>
  ///   The state of one signal.
  /// </summary>
  public class IOSignalState
  {
    /// <summary>
    ///   Gets or sets the value.
    /// </summary>
    public int Value { get; set; }

    /// <summary>
    ///   Gets or sets a value indicating whether the signal is blocked.
    /// </summary>
    public bool Blocked { get; set; }
  }

  /// <summary>
  ///   The I/O system of the virtual controller.
  /// </summary>
  public class IOSystem : DclBase
  {
    /// <summary>
    ///   The signals, shared by every instance.
    /// </summary>
    private static readonly Dictionary<string, IOSignalState> _signals = new Dictionary<string, IOSignalState>();

    /// <summary>
    ///   Reads a signal's state.
    /// </summary>
    /// <param name="info">The signal.</param>
    /// <param name="state">Its state.</param>
    public void ReadSignal(IODataInfo info, out IOSignalState state)
    {
      IOSignalState signal = this.Signal(info);
      state = new IOSignalState { Value = signal.Value, Blocked = signal.Blocked };
    }

    /// <summary>
    ///   Writes a signal's value.
    /// </summary>
    /// <param name="info">The signal.</param>
    /// <param name="value">The value.</param>
    public void WriteSignal(IODataInfo info, int value)
    {
      this.Signal(info).Value = value;
      Console.WriteLine("IOSystem: {0} = {1}", info.Name, value);
    }

    /// <summary>
    ///   Swaps a signal's 0 and 1.
    /// </summary>
    /// <param name="info">The signal.</param>
    public void WriteSignalInvert(IODataInfo info)
    {
      this.WriteSignal(info, this.Signal(info).Value == 0 ? 1 : 0);
    }

    /// <summary>
    ///   Writes 1, then 0.
    /// </summary>
    /// <param name="info">The signal.</param>
    public void WriteSignalPulse(IODataInfo info)
    {
      this.WriteSignal(info, 1);
      this.WriteSignal(info, 0);
    }

    /// <summary>
    ///   Blocks or unblocks a signal.
    /// </summary>
    /// <param name="info">The signal.</param>
    /// <param name="blocked">Blocked or not.</param>
    public void BlockSignal(IODataInfo info, bool blocked)
    {
      this.Signal(info).Blocked = blocked;
      Console.WriteLine("IOSystem: {0} blocked = {1}", info.Name, blocked);
    }

    /// <summary>
    ///   Gets a signal, at 0 and unblocked on first use.
    /// </summary>
    /// <param name="info">The signal.</param>
    /// <returns>Its state.</returns>
    private IOSignalState Signal(IODataInfo info)
    {
      this.CheckDisposed();
      IOSignalState signal;
      if (!_signals.TryGetValue(info.Name, out signal))
      {
        signal = new IOSignalState();
        _signals[info.Name] = signal;
      }

      return signal;
    }
  }
}
