/*
 * Has native code write process details to a single text file in storage. It then adds that one
 * file to the report manifest, paired with the bytes from DirectoryHelper.GetHashFromFile. Any
 * failure is logged and ends collection early, with no manifest entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using SyraRex;
using CydaVan.Settings;
using CydaVan.Utilities;

namespace CydaVan.ReportDetails.DataCollectors
{
	internal class ProcessDetails : DataCollector
	{
		#region Private Members

		private readonly string FileName = "ProcessDetails.txt";

		#endregion

		#region Constructors

		public ProcessDetails(CollectorSettings settings) : base(settings)
		{
		}

		#endregion

		#region Public Methods

		public override void Collect(IReport report)
		{
			SyraRex.Logging.FSLogInformation(Logger.General,
				"Starting Process Token Details Collection.");
			
			// The try covers every step, so an exception is logged and returns early. The
			// completion message is written only after a successful run.
			try
			{
				if (!this.CreateStorage(report.RootPath))
				{
					SyraRex.Logging.FSLogError(Logger.General, $"CreateStorage failed");
					return;
				}

				var detailsPath = Path.Combine(this.StoragePath, this.FileName);

				if (!Native.GatherProcessDetails(detailsPath))
				{
					SyraRex.Logging.FSLogError(Logger.General, $"GatherProcessDetails failed");
					return;
				}
				
				report.CollectionManifest.Add(this.Name, new List<Tuple<byte[], string>>
				{
					new Tuple<byte[], string>(DirectoryHelper.GetHashFromFile(detailsPath), detailsPath)
				});
			}
			catch (Exception ex)
			{
				SyraRex.Logging.FSLogError(Logger.General,
					$"Collection exception\n{ex}");
				return;
			}

			SyraRex.Logging.FSLogInformation(Logger.General,
				"Process Token Details Collection Completed.");
		}

		#endregion
	}
}
