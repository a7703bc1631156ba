using System;
using System.Collections.Generic;
using System.Drawing;
using System.Net;
using cz.ZentaVia.Web.WebSockets;

namespace cz.GarviZo.Interfaces.Core
{
    /// <summary>
    /// Lock system, run by a lock server module.
    /// </summary>
    public interface ILockModule
    {
        string Name { get; }

        Guid ModuleGuid { get; }

        Bitmap Icon { get; }

        /// <summary>
        /// Configuration for the secure server; null for an unsecured one
        /// </summary>
        WssConfig GetWssConfig();

        bool IsKnownResource(LockRequest request);

        string GetCoderByClient(IPEndPoint client);

        LockResponse ProcessRequest(LockRequest request);

        List<ModuleExtOperation> GetExtOperations();
    }
}
