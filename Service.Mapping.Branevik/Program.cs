using System;
using System.IO;
using System.Windows.Forms;

using Branevik.Lib.Tra.TraOleNet;

namespace Service.Mapping.Branevik
{
  /// <summary>
  /// The report program starts the mapper with the open report, optionally with the image id of a
  /// map the user opened.
  /// </summary>
  public static class Program
  {
    [STAThread]
    public static void Main(string[] args)
    {
      Application.EnableVisualStyles();
      Application.SetCompatibleTextRenderingDefault(false);

      TraToolkit traTool = new TraToolkit();
      BranevikSettingsProvider settings = new BranevikSettingsProvider(traTool.Config);
      string mapImageIdToLoad = args.Length > 0 ? args[0] : null;

      // An existing map is either edited or deleted; only Edit goes on to the mapper.
      if (mapImageIdToLoad != null && File.Exists(traTool.GetImage(mapImageIdToLoad)))
      {
        using (EditOrDeleteForm editOrDelete = new EditOrDeleteForm(traTool, null, settings, mapImageIdToLoad))
        {
          if (editOrDelete.ShowDialog() != DialogResult.OK)
            return;
        }
      }

      using (SplashForm splash = new SplashForm(traTool, settings, mapImageIdToLoad))
      {
        if (splash.ShowDialog() == DialogResult.OK)
          Application.Run(splash.ApplicationForm);
      }
      settings.Save();
    }
  }
}
