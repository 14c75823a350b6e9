/*
 * Builds and parses metadata XML whose MetadataRoot holds a SystemMetadata and a CustomMetadata
 * element. CreateMetadata turns fixed fields and a dictionary into two escaped inner fragments,
 * and GenerateXmlContent wraps such fragments into a full document. ReadMetadata reverses
 * CreateMetadata by wrapping the fragments the same way, parsing them and reading each element
 * back. GetXmlData returns the raw inner XML of both sections from a file. Dates are written and
 * parsed with the same yyyy-MM-dd:HH:mm pattern, so they round-trip only to the minute.
 */
using System;
using System.Collections.Generic;
using System.Security;
using System.Xml;

namespace Telvovio.WsDms.Common
{
	/// <summary>
	///  Supports generate/read xml data file
	/// </summary>
	public class GMetadataXmlFile
	{
		//**************************************************************************************************************
		public static string GenerateXmlContent(string SystemMeta,string CustomMeta)
		{
			// Fragments are inserted unescaped, so they must already be well-formed XML. Null or
			// whitespace-only input gives an empty section: for example, (null, "<a>1</a>") yields
			// an empty SystemMetadata and a CustomMetadata holding <a>1</a>.
			string xmlContent="<?xml version=\"1.0\" encoding=\"utf-8\"?>";			
			xmlContent+="\r\n<MetadataRoot>";
			if (SystemMeta==null || SystemMeta.Trim().Length==0)
			{
				xmlContent+="\r\n<SystemMetadata>\r\n</SystemMetadata>";
			}
			else
			{
				xmlContent+="\r\n<SystemMetadata>\r\n"+SystemMeta+"\r\n</SystemMetadata>";
			}
			if (CustomMeta==null || CustomMeta.Trim().Length==0)
			{
				xmlContent+="\r\n<CustomMetadata>\r\n</CustomMetadata>";
			}
			else
			{
				xmlContent+="\r\n<CustomMetadata>\r\n"+CustomMeta+"\r\n</CustomMetadata>";
			}
			xmlContent+="\r\n</MetadataRoot>";
			return xmlContent;
		}

		//**************************************************************************************************************
		public static bool GetXmlData(string filename,out string SystemMetadata,out string CustomMetadata)
		{
			SystemMetadata="";
			CustomMetadata="";
			XmlDocument xmldoc=new XmlDocument();
			// With no resolver, external resources such as DTDs or entities referenced by the file
			// are not fetched while loading.
			xmldoc.XmlResolver=null;
			// A missing file or malformed XML throws here. Otherwise the method returns true, and
			// an absent section leaves its output empty.
			xmldoc.Load (filename);
			// The paths are relative, so only direct children of the root element are found.
			XmlNode systemNode=xmldoc.DocumentElement.SelectSingleNode("SystemMetadata");
			XmlNode customNode=xmldoc.DocumentElement.SelectSingleNode("CustomMetadata");
			if (systemNode!=null)
			{
				SystemMetadata=systemNode.InnerXml;
			}
			if (customNode!=null)
			{
				CustomMetadata=customNode.InnerXml;
			}
			return true;
		}

		//**************************************************************************************************************
		public static void CreateMetadata(string name,string category,string title,string dmstitle,string sharedfor,DateTime created,DateTime modified,string cripted,string publishingticket,DateTime publishingto,
													  Dictionary<string, string> Custom,
													  out string SystemMetadataString,out string CustomMetadataString)
		{
			SystemMetadataString="";
			CustomMetadataString="";

			// Values are escaped, so characters like '<' or '&' in them read back as plain text.
			SystemMetadataString+="\r\n<name>"+SecurityElement.Escape(name)+"</name>";
			SystemMetadataString+="\r\n<category>"+SecurityElement.Escape(category)+"</category>";
			SystemMetadataString+="\r\n<title>"+SecurityElement.Escape(title)+"</title>";
			SystemMetadataString+="\r\n<dmstitle>"+SecurityElement.Escape(dmstitle)+"</dmstitle>";			
			SystemMetadataString+="\r\n<sharedfor>"+SecurityElement.Escape(sharedfor)+"</sharedfor>";
			// Seconds are dropped: 14:05:37 is written as 14:05 and reads back with zero seconds.
			SystemMetadataString+="\r\n<created>"+created.ToString("yyyy-MM-dd:HH:mm")+"</created>";
			SystemMetadataString+="\r\n<modified>"+modified.ToString("yyyy-MM-dd:HH:mm")+"</modified>";
			SystemMetadataString+="\r\n<cripted>"+SecurityElement.Escape(cripted)+"</cripted>";
			SystemMetadataString+="\r\n<publishingticket>"+SecurityElement.Escape(publishingticket)+"</publishingticket>";
			SystemMetadataString+="\r\n<publishingto>"+publishingto.ToString("yyyy-MM-dd:HH:mm")+"</publishingto>";
			SystemMetadataString+="\r\n";

			// A null dictionary leaves the custom fragment empty; an empty one yields just a line
			// break.
			if (Custom != null)
			{
				foreach (string key in Custom.Keys)
				{
					string value=Custom[key];
					// Each key becomes an element name, encoded where it is no valid XML name;
					// ReadMetadata decodes it back.
					string element=XmlConvert.EncodeLocalName(key);
					CustomMetadataString+="\r\n<"+element+">"+SecurityElement.Escape(value)+"</"+element+">";
				}
				CustomMetadataString+="\r\n";
			}		
		}

		//**************************************************************************************************************
		public static void ReadMetadata(string SystemMetadataString,string CustomMetadataString,out string name,out string category,out string title,out string dmstitle,out string sharedfor,out DateTime created,out DateTime modified,out string cripted,out string publishingticket,out DateTime publishingto,
														  out Dictionary<string, string> Custom)
		{
			name=string.Empty;
			category=string.Empty;
			title=string.Empty;
			dmstitle=string.Empty;			
			sharedfor=string.Empty;
			// MinValue stands for a date that is missing or does not parse.
			created=DateTime.MinValue;
			modified=DateTime.MinValue;
			cripted=string.Empty;
			publishingticket=string.Empty;
			publishingto=DateTime.MinValue;			

			Custom = new Dictionary<string, string>();
			// The fragments are wrapped exactly as GetXmlData expects, so LoadXml throws if either
			// one is not well-formed.
			string XmlContent=GenerateXmlContent(SystemMetadataString,CustomMetadataString);
			XmlDocument xmldoc=new XmlDocument();
			xmldoc.LoadXml(XmlContent);
			XmlNode systemNode=xmldoc.DocumentElement.SelectSingleNode("SystemMetadata");
			XmlNode customNode=xmldoc.DocumentElement.SelectSingleNode("CustomMetadata");
			if (systemNode!=null)
			{
				name=ReadNodeValue(systemNode,"name");
				category=ReadNodeValue(systemNode,"category");
				title=ReadNodeValue(systemNode,"title");
				dmstitle=ReadNodeValue(systemNode,"dmstitle");
				sharedfor=ReadNodeValue(systemNode,"sharedfor");
				created=ReadNodeValueDate(systemNode,"created");
				modified=ReadNodeValueDate(systemNode,"modified");
				cripted=ReadNodeValue(systemNode,"cripted");
				publishingticket=ReadNodeValue(systemNode,"publishingticket");
				publishingto=ReadNodeValueDate(systemNode,"publishingto");
			}
			if (customNode!=null)
			{
				foreach (XmlNode oNode in customNode.ChildNodes)
				{
					// DecodeName reverses EncodeLocalName; two elements that decode to the same
					// key make Add throw.
					string customName=XmlConvert.DecodeName(oNode.Name);
					string customValue=oNode.InnerText;					
					Custom.Add(customName,customValue);
				}
			}
		}

		//**************************************************************************************************************
		public static string ReadNodeValue(XmlNode parentN,string nodename)
		{
			string val=string.Empty;
			// Only the first direct child with that name counts; a missing node gives an empty
			// string.
			XmlNode oNode=parentN.SelectSingleNode(nodename);
			if (oNode!=null)
			{
				val=oNode.InnerText;
			}		
			return val;
		}
		public static DateTime ReadNodeValueDate(XmlNode parentN, string nodename)
		{
			DateTime dateTime = DateTime.MinValue;
			string val=ReadNodeValue(parentN,nodename);
			try
			{
				// A null provider means the current culture, which also supplies the ':'
				// separators, so writer and reader agree when both run under one culture. An empty
				// or malformed value throws and becomes MinValue.
				dateTime=DateTime.ParseExact(val,"yyyy-MM-dd:HH:mm",null);
			}
			catch
			{
				dateTime = DateTime.MinValue;
			}
			return dateTime;
		}
	}
}
