/*
 * Looks up an endpoint's text by its name attribute among the endpoint children of one element.
 */
using System.Xml.Linq;

namespace net.cape.crosspromotion.model
{
	public class EndPoints
	{
		private XElement endpoints;

		public EndPoints(XElement endpoints)
		{
			this.endpoints = endpoints;
		}

		public string GetElementValue(string name)
		{
			foreach (XElement endpoint in endpoints.Elements("endpoint"))
			{
				// The first match wins; an endpoint without a name attribute casts to null, and
				// null is also returned when nothing matches.
				if ((string)endpoint.Attribute("name") == name)
				{
					return endpoint.Value;
				}
			}
			return null;
		}
	}
}
