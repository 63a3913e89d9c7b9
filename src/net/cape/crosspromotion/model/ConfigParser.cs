/*
 * Parses an XML config string once and wraps the root's endpoints element as EndPoints.
 */
using System.Xml.Linq;

namespace net.cape.crosspromotion.model
{
	public class ConfigParser
	{
		private XDocument document;

		public ConfigParser(string xml)
		{
			document = XDocument.Parse(xml);
		}

		public EndPoints GetEndPoints()
		{
			return new EndPoints(document.Root.Element("endpoints"));
		}
	}
}
