using System;
using com.prideren.omne.om;

namespace com.prideren.omne
{
  /// <summary> the program's start: one verse, named on the command line, set up from the MML_* environment</summary>
  public class OMNEVerseMain
  {
    public static int Main(string[] asArgs)
    {
      if (asArgs.Length != 1)
      {
        Console.Error.WriteLine("usage: OmneVerse <admin name>");
        return 2;
      }
      OMNEVerse oVerse;
      try
      {
        oVerse = OMNEVerseGenerator.create(asArgs[0]);
      }
      catch (OMException oExc)
      {
        Console.Error.WriteLine(oExc.OMgetErrorText());
        return 1;
      }
      Console.WriteLine("verse " + asArgs[0] + " started");
      // the shutdown page removes every device
      while (oVerse.OMgetDeviceCount() > 0)
      {
        OMMisc.OMpause(500);
      }
      return 0;
    }
  }
}
