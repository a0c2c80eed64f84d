/*
 * XmlNode helpers for VASP XML that find a named direct child and parse a node's text as a number
 * or a vector.
 */
using System;
using System.Xml;
using Atomic.Libraries.Mathematics;
using System.Globalization;

namespace Atomic.Vasp
{
	internal static class VaspXmlExtensions
	{
		public static XmlNode FindNode(this XmlNode parentNode, string type, string name)
		{
			foreach (XmlNode node in parentNode)
			{
				// Only direct children are scanned, and the first match wins; a child without a
				// name attribute matches only when name is null.
				if (node.Name == type && node.Attributes["name"]?.Value == name)
				{
					return node;
				}
			}

			return null;
		}

		public static double ToDouble(this XmlNode node)
		{
			return double.Parse(node.InnerText.Trim(), CultureInfo.InvariantCulture);
		}

		public static Vector ToVector(this XmlNode node)
		{
			return AtomicEnvironment.ParseVector(node.InnerText);
		}

		public static SpaceVector ToVector3(this XmlNode node)
		{
			return AtomicEnvironment.ParseSpaceVector(node.InnerText);
		}
	}
}
