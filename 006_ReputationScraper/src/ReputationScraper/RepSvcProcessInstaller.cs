/*
 * Installs or uninstalls the service by running an AssemblyInstaller over the Program assembly
 * with the given arguments. Install runs Install then Commit, uninstall runs Uninstall, and any
 * failure triggers Rollback. Errors are written to standard error instead of being thrown.
 */
namespace ReputationScraper
{
	using System;
	using System.Collections;
	using System.Configuration.Install;
	using System.ServiceProcess;

	public class RepSvcProcessInstaller : ServiceProcessInstaller
	{
		public static void InstallService(string[] args)
		{
			Install(true, args);
		}

		public static void UninstallService(string[] args)
		{
			Install(false, args);
		}

		protected static void Install(bool install, string[] args)
		{
			try
			{
				Console.WriteLine(install ? "Installing" : "Uninstalling");

				using (AssemblyInstaller inst = new AssemblyInstaller(typeof(Program).Assembly, args))
				{
					// The same state dictionary goes to Install, Commit and Rollback, so a
					// rollback sees what Install recorded.
					IDictionary state = new Hashtable();
					inst.UseNewContext = true;
					try
					{
						if (install)
						{
							inst.Install(state);
							inst.Commit(state);
						}
						else
						{
							inst.Uninstall(state);
						}
					}
					catch
					{
						try
						{
							// If the rollback also fails, the rollback error is wrapped and
							// reported. After a successful rollback the first failure is reported.
							inst.Rollback(state);
						}
						catch (Exception ex)
						{
							throw new Exception("Exception encountered while rolling back service install attempt", ex);
						}
						throw;
					}
				}
			}
			catch (Exception ex)
			{
				// Only the message is printed, so a wrapped rollback error shows the wrapper's
				// text, not the inner exception's.
				Console.Error.WriteLine(ex.Message);
			}
		}
	}
}
