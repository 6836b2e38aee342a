// Stand-in for the pendant's app framework reflector (DRAVEVIO.Robotics.WinCore.TPAppFwkRuntime):
// the host is not here, so a sent message is printed.
namespace DRAVEVIO.Robotics.WinCore.TPAppFwkRuntime
{
  using System;

  /// <summary>
  ///   A message for the other parts of the application.
  /// </summary>
  public class TafReflectionMessage
  {
    /// <summary>
    ///   Initializes a new instance of the <see cref="TafReflectionMessage" /> class.
    /// </summary>
    /// <param name="sender">Sender.</param>
    /// <param name="message">Message.</param>
    public TafReflectionMessage(string sender, string message)
    {
      this.Sender = sender;
      this.Message = message;
    }

    /// <summary>
    ///   Gets the sender.
    /// </summary>
    public string Sender { get; private set; }

    /// <summary>
    ///   Gets the message.
    /// </summary>
    public string Message { get; private set; }

    /// <summary>
    ///   Gets or sets the data.
    /// </summary>
    public string Data { get; set; }
  }

  /// <summary>
  ///   Sends messages to the application.
  /// </summary>
  public static class TafReflector
  {
    /// <summary>
    ///   Sends a message.
    /// </summary>
    /// <param name="message">The message.</param>
    public static void SendTafReflectorMessage(TafReflectionMessage message)
    {
      Console.WriteLine("TafReflector: {0} {1} '{2}'", message.Sender, message.Message, message.Data);
    }
  }
}
