using System;
using System.IO;
using System.Linq;

namespace OMBatch.Tests
{
    /// <summary>
    /// Starts the host's part as the example does, on a station written for the test.
    /// </summary>
    internal static class Host
    {
        public static string Folder;

        private const string Station =
            "mode=OnLine\nstatus=Running\nonline=SUCCESS\nstation=12\ntype=0\nslot=7\n" +
            "state=RD_STATE_MASTER\npartner=RD_STATE_SLAVER\ntab=工程管理\n" +
            "var=PumpRun,input,bool,true,,Y\n" +
            "var=Setpoint,output,real,12.5,,Y\n" +
            "var=Counter,local,int,42,,\n" +
            "var=Level,input,real_signal,3.75,Bad,Y\n" +
            "var=Comment,local,string,idle,,Y\n";

        /// <summary>
        /// Settings given here replace the station's defaults.
        /// </summary>
        public static void Start(params string[] settings)
        {
            Folder = Path.Combine(Path.GetTempPath(), "ombatch-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Folder);
            string station = Path.Combine(Folder, "station.txt");
            File.WriteAllText(station, Station + string.Join("\n", settings));
            OMBatchHost.Program.Start(station);
        }

        /// <summary>
        /// Writes an import file: the header and the given rows.
        /// </summary>
        public static string Csv(params string[] rows)
        {
            string file = Path.Combine(Folder, "_root_12.csv");
            File.WriteAllLines(file, new[] { "Name,Type,DataType,Value,Status,Delay(s),Force,Note1,Note2" }.Concat(rows));
            return file;
        }
    }
}
