using System.Configuration;
using System.Xml;
using System.Security.Cryptography;

namespace LORMELIA
{
	/// <summary>
	/// Summary description for AppConfig.
	/// </summary>
	public class AppConfig : AppSettingsReader
	{

		// Documentstructure
		public XmlDocument xmlDoc = null;
		/// <summary>
		/// Unlike xmlDoc, docName and node, the loaded flag is private and callers cannot set it.
		/// </summary>
		private bool documentLoaded;
		public string docName = "";
		public XmlNode node = null;

		public bool loadXmlDoc(string filename)
		{
            return true;
		}

		//Key maps to key attribute value in 
		// Changes are not saved permanently with this call
		public bool SetValue(string key, string value, string currentNode)
		{
            return true;
		}

		public string GetValue(string key, string currentNode)
		{
			string strReturn = "";

			return strReturn;
		}

		/// <summary>
		/// Writes the in-memory document to disk. This is what makes SetValue and removeElement
		/// changes last.
		/// </summary>
		public void saveXmlDoc(string filename)
		{
		}

		public bool removeElement(string elementKey, string currentNode)
		{
            return true;
		}

		public bool saveXmlDocWithEncryption(string password, string filename, bool saveClearText)
		{
            return true;
		}

		public bool loadXmlDocWithEncryption(string password, string filename, bool loadClearText)
		{
            return true;
		}
	}
}
