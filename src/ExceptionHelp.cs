namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
  using DRAVEVIO.Robotics.Dcl;
  using System;
  using System.Runtime.ExceptionServices;

  /// <summary>
  ///   Reports the exceptions that the controls catch and hands them on to the caller.
  /// </summary>
  public static class ExceptionHelp
  {
    /// <summary>
    ///   Reports a GeneralException and throws it on.
    /// </summary>
    /// <param name="sender">The object that caught it.</param>
    /// <param name="method">The method that caught it.</param>
    /// <param name="e">The exception.</param>
    public static void ReThrowException(object sender, string method, GeneralException e)
    {
      Report(sender, method, e);
      ExceptionDispatchInfo.Capture(e).Throw();
    }

    /// <summary>
    ///   Reports an exception and throws a new GeneralException that holds it.
    /// </summary>
    /// <param name="sender">The object that caught it.</param>
    /// <param name="method">The method that caught it.</param>
    /// <param name="e">The exception.</param>
    public static void GenerateException(object sender, string method, Exception e)
    {
      Report(sender, method, e);
      throw new GeneralException(String.Format("{0}: {1}", method, e.Message), e);
    }

    /// <summary>
    ///   Writes one line on standard error.
    /// </summary>
    /// <param name="sender">The object that caught it.</param>
    /// <param name="method">The method that caught it.</param>
    /// <param name="e">The exception.</param>
    private static void Report(object sender, string method, Exception e)
    {
      Console.Error.WriteLine("{0}.{1}: {2}", sender.GetType().Name, method, e.Message);
    }
  }
}
