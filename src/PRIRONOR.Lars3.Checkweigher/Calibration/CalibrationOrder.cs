/*
 * Reads an order's creation time, order ID and device serial number from an XML file, and counts
 * the order as expired once it is more than ten days old.
 */
using System;
using System.IO;
using System.Xml;

namespace PRIRONOR.Lars3.Checkweigher.Calibration
{
	public class CalibrationOrder
	{
		private const int OrderMaxAgeDays = 10;

		private CalibrationOrder(string fileName)
		{
			FileName = fileName;
		}

		/// <summary>
		/// Compared with local time: an order created at 08:00 on day 1 counts as expired from just
		/// after 08:00 on day 11.
		/// </summary>
		public bool IsExpired => (CreatedOn.AddDays(OrderMaxAgeDays) < DateTime.Now);

		public string FileName { get; }

		public DateTime CreatedOn { get; private set; }

		public string OrderId { get; private set; }

		public string SerialNumber { get; private set; }

		public static CalibrationOrder CreateFromFile(string file)
		{
			using (var stream = new FileStream(file, System.IO.FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				using (var xmlReader = XmlReader.Create(stream))
				{
					var order = new CalibrationOrder(Path.GetFileName(file));
					xmlReader.MoveToContent();
					// The reader only moves forward, so Now, OrderId and SerialNumberOfDevice must
					// follow Meta in this order; a missing element throws InvalidDataException.
					if (!xmlReader.ReadToFollowing("Meta"))
					{
						throw new InvalidDataException();
					}

					if (!xmlReader.ReadToFollowing("Now"))
					{
						throw new InvalidDataException();
					}

					order.CreatedOn = xmlReader.ReadElementContentAsDateTime();
					if (!xmlReader.ReadToFollowing("OrderId"))
					{
						throw new InvalidDataException();
					}

					order.OrderId = xmlReader.ReadElementContentAsString();

					if (!xmlReader.ReadToFollowing("SerialNumberOfDevice"))
					{
						throw new InvalidDataException();
					}

					order.SerialNumber = xmlReader.ReadElementContentAsString();
					return order;
				}
			}
		}
	}
}
