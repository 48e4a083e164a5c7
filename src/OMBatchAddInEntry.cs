/*
 * Entry class for the add-in. Both its constructor and Initialize have empty bodies.
 */
using Common.Controller;
using IGraph;
using IMainAddIn;
using IOM;
using IWorkSpace;

namespace OMBatch
{
    public class OMBatchAddInEntry
    {
        public OMBatchAddInEntry()
        {

        }
        public void Initialize()
        {
        }
    }
}
