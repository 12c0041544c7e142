using System;
using System.IO;
using System.Xml.Serialization;

namespace GaldaVia.DalreNo.Backup.License
{
	/// <summary>
	/// Checks the licence of the program.
	/// </summary>
	/// <remarks>
	/// <para>
	/// With a licence file License.xml in the program folder its version and key
	/// are checked. Without one the program runs as an evaluation copy for
	/// 30 days from the day it was installed (the date of the Backup assembly).
	/// </para>
	/// <para>
	/// STAND-IN: the key is verified with the maker's key algorithm, which this
	/// project does not have. <see cref="VerifyKey"/> stands in for it and
	/// refuses every key.
	/// </para>
	/// </remarks>
	public sealed class LicenseTest
	{
		private const int evaluationDays = 30;
		private const string licenseFileName = "License.xml";

		private static bool _evaluation = false;

		/// <summary>
		/// Private constructor.
		/// </summary>
		private LicenseTest()
		{
		}

		/// <summary>
		/// True while the program runs as an evaluation copy
		/// </summary>
		public static bool Evaluation
		{
			get { return _evaluation; }
		}

		/// <summary>
		/// Test the licence.
		/// </summary>
		public static LicenseResult Test()
		{
			string licenseFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, licenseFileName);
			if (File.Exists(licenseFile) == false)
				return TestEvaluation();

			LicenseKey key;
			using (FileStream stream = File.OpenRead(licenseFile))
			{
				key = (LicenseKey) new XmlSerializer(typeof(LicenseKey)).Deserialize(stream);
			}

			if (key.Version != typeof(LicenseTest).Assembly.GetName().Version.Major)
				return LicenseResult.WrongVersion;

			if (VerifyKey(key) == false)
				return LicenseResult.Invalid;
			return LicenseResult.Ok;
		}

		/// <summary>
		/// True if the date folder may not be deleted: during an evaluation
		/// the ones outside the evaluation period.
		/// </summary>
		public static bool DisallowDirectory(string dateFolderName)
		{
			return _evaluation && EvalutionPeriod.IsInPeriod(dateFolderName) == false;
		}

		private static LicenseResult TestEvaluation()
		{
			// the first and the last day are inside the period
			DateTime installed = File.GetLastWriteTime(typeof(LicenseTest).Assembly.Location).Date;
			EvalutionPeriod.evalutionStart = installed.AddDays(-1);
			EvalutionPeriod.evalutionStop = installed.AddDays(evaluationDays - 1);
			EvalutionPeriod.evalutionStopTest = installed.AddDays(evaluationDays);

			_evaluation = EvalutionPeriod.IsInPeriod(DateTime.Now);
			if (_evaluation)
				return LicenseResult.Evalution;
			return LicenseResult.Invalid;
		}

		/// <summary>
		/// STAND-IN for the maker's key verification, which this project does
		/// not have: refuses every key.
		/// </summary>
		private static bool VerifyKey(LicenseKey key)
		{
			return false;
		}
	}
}
