/*
 * Gives COM callers the three service operations by forwarding each one over a named pipe to the
 * running tool's service, and starts the tool when no endpoint answers. Subclasses supply the pipe
 * address and the executable's file name.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.Threading;

namespace Devart.DbForge.Wcf
{
    /// <summary>
    /// COM client of the running tool's service, which it starts when nothing answers.
    /// </summary>
    [ComVisible(true)]
    public abstract class DbForgeService
    {
        protected abstract String ServiceUrl { get; }

        protected abstract String ApplicationExeName { get; }

        public void OpenObject(String connectionString, String[] objectTypes, String fullName)
        {
            Call(service => service.OpenObject(connectionString, objectTypes, fullName));
        }

        public void CompileObject(String connectionString, String[] objectTypes, String fullName, bool debug)
        {
            Call(service => service.CompileObject(connectionString, objectTypes, fullName, debug));
        }

        public CommandParameter[] DebugObject(String connectionString, String[] objectTypes, String fullName, CommandParameter[] parameters)
        {
            CommandParameter[] result = null;
            // The result leaves the lambda through the captured local, since Call only takes an
            // action.
            Call(service => result = service.DebugObject(connectionString, objectTypes, fullName, parameters));
            return result;
        }

        private void Call(Action<IDbForgeWcfService> call)
        {
            ChannelFactory<IDbForgeWcfService> factory = new ChannelFactory<IDbForgeWcfService>(new NetNamedPipeBinding(), ServiceUrl);
            // A failed open starts the executable beside this assembly once, then retries every
            // 500 ms; failures at attempts 0 to 119 are retried, about 60 seconds in all, and the
            // failure at attempt 120 is thrown to the caller.
            for (int attempt = 0; ; ++attempt)
            {
                IDbForgeWcfService service = factory.CreateChannel();
                try
                {
                    ((IClientChannel)service).Open();
                }
                catch (EndpointNotFoundException) when (attempt < 120)
                {
                    if (attempt == 0)
                    {
                        Process.Start(Path.Combine(Path.GetDirectoryName(GetType().Assembly.Location), ApplicationExeName));
                    }

                    Thread.Sleep(500);
                    continue;
                }

                call(service);
                factory.Close();
                return;
            }
        }
    }
}
