/*
 * Gives the add-in one shared access point to host services, each found through the base class's
 * FindService. Only the authorization service is kept after lookup; each other getter searches
 * again on every call.
 */
using Common.Base;
using IAuthorization;
using IGraph;
using IMainAddIn;
using IOM;
using IOutput;
using IWorkSpace;
using System.Windows.Forms;

namespace OMBatch.Model
{
    public class OMBatchAppPool : AppPoolBase
    {
        private static OMBatchAppPool ombatch = null;
        private IAuthorizationService auSvr = null;

        private OMBatchAppPool() { }

        /// <summary>
        /// The private constructor forces callers through here. The first call creates the
        /// instance, and later calls return that same one.
        /// </summary>
        public static OMBatchAppPool GetInstance()
        {
            if (ombatch == null)
            {
                ombatch = new OMBatchAppPool();
            }
            return ombatch;
        }

        public IOutputPanelService GetIOutputPanelService()
        {
            return base.FindService<IOutputPanelService>();
        }

        public IAuthorizationService GetIAuthorizationService()
        {
            // If the lookup returns null, auSvr stays null and the search is repeated on the next
            // call.
            if (auSvr == null)
                auSvr = base.FindService<IAuthorizationService>();
            return auSvr;
        }

        public IOMService GetIOMService()
        {
            return base.FindService<IOMService>();
        }

        public IWorkSpaceService GetIWorkSpaceService()
        {
            return base.FindService<IWorkSpaceService>();
        }

        public IGraphService GetIGraphService()
        {
            return base.FindService<IGraphService>();
        }

        public IMainAddInService GetMainAddInService()
        {
            return base.FindService<IMainAddInService>();
        }
    }
}
