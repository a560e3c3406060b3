/*
 * Holds the sampled rows a data source hands to the report: a base with the sample time and an
 * optional mode, one subclass of nullable numeric channels, and one with two on/off flags.
 */
namespace AlvotoSaubReport.Model
{
	public class DataReport
	{
		public DateTime Date { get; set; }
		public int? Mode { get; set; }
	}

	public class DataSaubReport : DataReport
	{
		public double? WellDepth { get; set; }
		public double? BitDepth { get; set; }
		public double? BlockPosition { get; set; }
		public double? BlockSpeed { get; set; }
		public double? Pressure { get; set; }
		public double? PressureSp { get; set; }
		public double? PressureSpDevelop { get; set; }
		public double? HookWeight { get; set; }
		public double? AxialLoad { get; set; }
		public double? RotorTorque { get; set; }
		public double? RotorSpeed { get; set; }
		public double? Flow { get; set; }
		public double? Pump0Flow { get; set; }
		/// <summary>
		/// Nullable so a sample can lack a value; the example source leaves it null for the second
		/// half of each hour.
		/// </summary>
		public double? Pump1Flow { get; set; }
		public double? Pump2Flow { get; set; }
		public int? IdFeedRegulator { get; set; }
	}

	public class DataSpinReport : DataReport
	{
		public bool IsWorkingTorqueMaster { get; set; }
		public bool IsWorkingSpinMaster { get; set; }
	}
}
