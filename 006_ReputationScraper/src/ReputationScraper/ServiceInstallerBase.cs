namespace ReputationScraper
{
	using System.ServiceProcess;

	/// This class automatically starts the service as part of the "Commit" method.
	public class ServiceInstallerBase : ServiceInstaller
	{
		public override void Commit(System.Collections.IDictionary savedState)
		{
			base.Commit(savedState);

			// Starts the service straight after the install is committed, so no manual start is
			// needed.
			ServiceController controller = new ServiceController(this.ServiceName);
			try
			{
				controller.Start();
			}
			finally
			{
				controller.Close();
			}
		}
	}
}
