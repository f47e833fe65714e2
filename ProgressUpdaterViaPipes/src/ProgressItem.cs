/*
 * Holds one progress update that the main window deserializes from each JSON pipe message and
 * displays.
 */
namespace ProgressUpdaterViaPipes {
  public class ProgressItem {
    public string Message { get; set; }
    public double ProgressPercent { get; set; }
  }
}
