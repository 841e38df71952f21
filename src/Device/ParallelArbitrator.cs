/*
 * Runs the file decision for many devices at once: one thread-pool work item per device node, each
 * holding its own ManualResetEvent that it sets once FlagFiles returns. The caller waits on every
 * event in turn, so all nodes are flagged before this method returns.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace FirmwareTool.Device
{
    class ParallelArbitrator
    {
        public static void FlagFiles(LinkedList<PraxisDeviceNode> nodeList, InstallationArbiter fileArbiter, string firmwareFolder, string firmwareFolderStdAlone)
        {
            LinkedList<ManualResetEvent> resetEvents = new LinkedList<ManualResetEvent>();

            foreach (PraxisDeviceNode node in nodeList)
            {
                ManualResetEvent threadResultEvent = new ManualResetEvent(false);
                resetEvents.AddLast(threadResultEvent);

                // All work items share one InstallationArbiter and the same folder strings; only
                // the event differs.
                ThreadPool.QueueUserWorkItem(new ParallelArbiter(fileArbiter, firmwareFolder, threadResultEvent, firmwareFolderStdAlone).SetFiles, node);
            }

            foreach (ManualResetEvent resultEvent in resetEvents)
                resultEvent.WaitOne();
        }

        class ParallelArbiter
        {
            private string _firmwareFolder = "";
            private string _firmwareFolderStdAlone = "";
            private InstallationArbiter _installArbiter;
            private ManualResetEvent _resetEvent;

            public ParallelArbiter(InstallationArbiter installArbiter, string firmwareFolder, ManualResetEvent resetEvent, string firmwareFolderStdAlone)
            {
                _installArbiter = installArbiter;
                _resetEvent = resetEvent;
                _firmwareFolder = firmwareFolder;
                _firmwareFolderStdAlone = firmwareFolderStdAlone;
            }

            public void SetFiles(Object threadContext)
            {
                PraxisDeviceNode node = threadContext as PraxisDeviceNode;

                _installArbiter.FlagFiles(node, _firmwareFolder, _firmwareFolderStdAlone);

                // The waiting loop in FlagFiles blocks until this is set.
                _resetEvent.Set();
            }
        }
    }
}
