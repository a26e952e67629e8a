/*
 * Parses the creation time and order ID from a result XML stream, reading forward through Meta,
 * Now and OrderId and throwing InvalidDataException when any of them is missing.
 */
using System;
using System.IO;
using System.Xml;

namespace PRIRONOR.Lars3.Checkweigher.Calibration
{
	public class CalibrationResult
	{
		private CalibrationResult(string fileName)
		{
			FileName = fileName;
		}

		public string FileName { get; }

		public DateTime CreatedOn { get; private set; }

		public string OrderId { get; private set; }

		/// <summary>
		/// Only the file-name part of fileName is kept. Disposing the XmlReader leaves the caller's
		/// stream open, which TransferResults relies on when it rewinds and saves that stream.
		/// </summary>
		public static CalibrationResult Create(Stream file, string fileName)
		{
			using (var xmlReader = XmlReader.Create(file))
			{
				var result = new CalibrationResult(Path.GetFileName(fileName));
				xmlReader.MoveToContent();
				if (!xmlReader.ReadToFollowing("Meta"))
				{
					throw new InvalidDataException();
				}

				if (!xmlReader.ReadToFollowing("Now"))
				{
					throw new InvalidDataException();
				}

				result.CreatedOn = xmlReader.ReadElementContentAsDateTime();
				if (!xmlReader.ReadToFollowing("OrderId"))
				{
					throw new InvalidDataException();
				}

				result.OrderId = xmlReader.ReadElementContentAsString();

				return result;
			}
		}
	}
}
