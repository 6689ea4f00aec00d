/*
 * Bundles a delegate with its argument array into one object; InvokeSafely unwraps such an object,
 * calls the delegate late-bound through DynamicInvoke, and logs any exception rather than
 * rethrowing it.
 */
using System;
using Logger;
using System.Runtime.Versioning;

namespace App.FileTransfer
{
	internal class DelegateArgs
	{
		public DelegateArgs(MulticastDelegate d, object[] args)
		{
			this.Target = d;
			this.Arguments = args;
		}

		public static void InvokeSafely(object args)
		{
			DelegateArgs delegateArgs = null;
			try
			{
				// Any other argument type leaves this null, and the exception that follows is
				// logged the same way.
				delegateArgs = (args as DelegateArgs);
				delegateArgs.Target.DynamicInvoke(delegateArgs.Arguments);
			}
			catch (Exception arg)
			{
                Logger.LoggerClient.Log.LogInformation("File", "FILE: " + string.Format("Exception at DelegateArgs::Invoke! \"{0}\"", arg));
            }
		}

		public MulticastDelegate Target;

		public object[] Arguments;
	}
}
