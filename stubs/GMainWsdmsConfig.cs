// Stand-in for GMainWsdmsConfig of the maker's Telvovio.Security library, which can't be had here:
// only the members that Telvovio.WsDms.Common calls. It keeps the users' settings in a plain XML
// file, one User element per user holding its Param name/value pairs:
// <WsDmsConfig><User Name="..."><Param Name="..." Value="..." /></User></WsDmsConfig>
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace Telvovio.Security.SslSecurity
{
    public class GMainWsdmsConfig
    {
        private string msFileName;
        private XmlDocument moDocument = new XmlDocument();

        public GMainWsdmsConfig()
            : this(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WsDmsConfig.xml"))
        {
        }

        public GMainWsdmsConfig(string XmlCfgFileName)
        {
            msFileName = XmlCfgFileName;
            if (File.Exists(msFileName))
            {
                moDocument.Load(msFileName);
            }
            else
            {
                moDocument.AppendChild(moDocument.CreateElement("WsDmsConfig"));
            }
        }

        public string Load(string user, string name, string defaultvalue)
        {
            XmlElement param = FindParam(FindUser(user), name);
            return param == null ? defaultvalue : param.GetAttribute("Value");
        }

        public void Save(string user, string name, string value)
        {
            XmlElement userNode = FindUser(user);
            if (userNode == null)
            {
                userNode = moDocument.CreateElement("User");
                userNode.SetAttribute("Name", user);
                moDocument.DocumentElement.AppendChild(userNode);
            }

            XmlElement param = FindParam(userNode, name);
            if (param == null)
            {
                param = moDocument.CreateElement("Param");
                param.SetAttribute("Name", name);
                userNode.AppendChild(param);
            }
            param.SetAttribute("Value", value);
        }

        public void SaveDocument()
        {
            moDocument.Save(msFileName);
        }

        public string[] GetAllUsers()
        {
            List<string> users = new List<string>();
            foreach (XmlElement userNode in moDocument.DocumentElement.SelectNodes("User"))
            {
                users.Add(userNode.GetAttribute("Name"));
            }
            return users.ToArray();
        }

        /// <summary>
        /// A user's section is found by its name ignoring case and surrounding spaces.
        /// </summary>
        private XmlElement FindUser(string user)
        {
            foreach (XmlElement userNode in moDocument.DocumentElement.SelectNodes("User"))
            {
                if (string.Equals(userNode.GetAttribute("Name").Trim(), user.Trim(), StringComparison.OrdinalIgnoreCase))
                {
                    return userNode;
                }
            }
            return null;
        }

        private static XmlElement FindParam(XmlElement userNode, string name)
        {
            if (userNode == null)
            {
                return null;
            }
            foreach (XmlElement param in userNode.SelectNodes("Param"))
            {
                if (param.GetAttribute("Name") == name)
                {
                    return param;
                }
            }
            return null;
        }
    }
}
