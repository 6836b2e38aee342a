namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
  using System.Windows.Forms;

  /// <summary>
  ///   Base control of the pendant's screens.
  /// </summary>
  public class TpsControl : UserControl
  {
  }
}
