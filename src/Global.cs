/*
 * Shares one static system log file and one buffer across the program.
 */
using System;
using System.Windows.Forms;
namespace COFEE
{
  public class Global
  {
    public static Log SysLog = new COFEE.Log(Application.StartupPath + @"\log\system.log");
    public static Buffer CofeeBuffer = new COFEE.Buffer();
    public Global()
    {
    }
  }
}
