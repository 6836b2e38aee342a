// Stand-in for the controller library's Rapid domain (DRAVEVIO.Robotics.Dcl.Rapid) on the one
// virtual controller.
namespace DRAVEVIO.Robotics.Dcl.Rapid
{
  using System;

  /// <summary>
  ///   The Rapid program of the virtual controller.
  /// </summary>
  public class Rapid : DclBase
  {
    /// <summary>
    ///   Sets the program pointer to main.
    /// </summary>
    public void ResetPCP()
    {
      this.CheckDisposed();
      if (!Controller.RapidMasterHeld)
      {
        throw new GeneralException("Rapid mastership is not held");
      }

      Console.WriteLine("Rapid: program pointer set to main");
    }
  }
}
