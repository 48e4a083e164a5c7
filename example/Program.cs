// The host's part, and no more: loads a station into the host stand-in, registers the stand-in
// services, starts the add-in and runs one of its commands as a menu click would.
using System;
using Common.Base;
using Common.Controller;
using IAuthorization;
using IGraph;
using IMainAddIn;
using IOM;
using IOutput;
using IWorkSpace;
using OM.Model;
using OMBatch;
using OMBatch.Controller;
using OMBatch.Model;

namespace OMBatchHost
{
    public static class Program
    {
        [STAThread]
        public static int Main(string[] args)
        {
            CommandBase command = args.Length != 2 ? null
                : args[1] == "export" ? new ForceVarsExportCmd()
                : args[1] == "import" ? new ForceVarsImportCmd()
                : args[1] == "sync" ? (CommandBase)new ForceVarsSynchroCmd() : null;
            if (command == null)
            {
                Console.Error.WriteLine("usage: OMBatchHost.exe <station file> export|import|sync");
                return 2;
            }
            Start(args[0]);
            if (command.CanExecute(null))
                command.Run();
            else
                Console.WriteLine("The " + args[1] + " command is not available now.");
            OMBatchAppPool.GetInstance().GetIOMService().Refresh();
            return 0;
        }

        /// <summary>
        /// Loads the station, registers the stand-in services and initialises the add-in.
        /// </summary>
        public static void Start(string stationFile)
        {
            Station.Load(stationFile);
            AppPoolBase.AddService<IOMService>(new OMService());
            AppPoolBase.AddService<IWorkSpaceService>(new WorkSpaceService());
            AppPoolBase.AddService<IOutputPanelService>(new OutputPanelService());
            AppPoolBase.AddService<IAuthorizationService>(new AuthorizationService());
            AppPoolBase.AddService<IMainAddInService>(new MainAddInService());
            AppPoolBase.AddService<IGraphService>(new GraphService());
            new OMBatchAddInEntry().Initialize();
        }
    }
}
