/*
 * Routes an error to the configured fallback handlers in list order, based on the save status. The
 * first handler whose ProcessingResponse flags include the status, and that processes the error
 * without throwing, ends the search. When such a handler throws, the error goes to the first
 * InternalError-flagged handler that succeeds. If one does, the search stops; otherwise the next
 * matching handler is tried.
 */
using System;
using System.Collections.Generic;
using cz.GarviZo.Error.Core.Configuration;
using cz.GarviZo.Error.Core.DataBags;
using cz.GarviZo.Error.Core.Enums;
using cz.GarviZo.Error.Core.FallbackHandlers;
using cz.GarviZo.Error.Core.Interfaces;

namespace cz.GarviZo.Error.Core.Tools
{
    public static class SavingErrorHandler
    {
        /// <param name="status">status response from saving error into database</param>
        /// <param name="errorBag">strongly typed view of error from camouflage</param>
        public static void ProcessSavingResponse(eSaveResponse status, ErrorBag errorBag)
        {
            // Nothing to route, so the method returns before touching the configuration.
            if (errorBag == null)
            {
                return;
            }
            
            List<IFallbackHandler> fallbackHandlers = ErrorModuleConfiguration.Instance.FallbackHandlers;
            
            bool throwForwardTo = false;//for internalError handling
            for (int i = 0; i < fallbackHandlers.Count; i++)
            {
                if (fallbackHandlers[i].ProcessingResponse.HasFlag(status) == false)
                {
                    continue;
                }

                try
                {
                    fallbackHandlers[i].ProcessError(errorBag);
                }
                catch (Exception ex)
                {
                    //forward to the InternalError handler
                    for (int j = 0; j < fallbackHandlers.Count; j++)
                    {
                        // This scan can reach the handler that just threw, if that handler also
                        // carries the InternalError flag.
                        if (fallbackHandlers[j].ProcessingResponse.HasFlag(eSaveResponse.InternalError))
                        {
                            try
                            {
                                fallbackHandlers[j].ProcessError(errorBag);
                                throwForwardTo = true;
                                break;
                            }
                            catch (Exception)
                            {}
                        }
                    }
                    if (throwForwardTo)
                    { break; }
                    continue;
                }

                // Reached only after a handler succeeded, so at most one handler stores the error
                // for the original status.
                break;//successfully stored/Handled the error
            }
        }
    }
}
