/*
 * Writes file lines prefixed with the current local date and time.
 */
namespace COFEE
{
  public class Log: WriteFile
  {
  public Log(string filename): base(filename){}
    public override void WriteLine(string message)
    {
      base.WriteLine(Microsoft.VisualBasic.DateAndTime.Now + " -- " + message);
    }
  }
}
