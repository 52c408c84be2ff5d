/*
 * Appends text to a fixed file, opening and closing it on every call so no handle stays open
 * between writes; any failure is printed to the console and passed to the system log.
 */
using System;

namespace COFEE
{
  public class WriteFile
  {
    private string filename;

    public WriteFile(string fn)
    {
      filename = fn;
    }

    public virtual void Write(string message)
    {
      // file
      try
      {
        // Append mode creates the file if absent and writes at its end.
        System.IO.FileStream f = new System.IO.FileStream(filename, System.IO.FileMode.Append);
        System.IO.StreamWriter w = new System.IO.StreamWriter(f);
        w.Write(message);
        w.Close();
        f.Close();
      }
      catch (Exception ex)
      {
        Console.WriteLine(ex.Message);
        Global.SysLog.WriteLine(ex.Message);
      }
    }
    public virtual void WriteLine(string message)
    {
      // file
      try
      {
        System.IO.FileStream f = new System.IO.FileStream(filename, System.IO.FileMode.Append);
        System.IO.StreamWriter w = new System.IO.StreamWriter(f);
        w.WriteLine(message);
        w.Close();
        f.Close();
      }
      catch (Exception ex)
      {
        Console.WriteLine(ex.Message);
        Global.SysLog.WriteLine(ex.Message);
      }
    }
  }
}
