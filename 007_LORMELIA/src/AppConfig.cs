using System;
using System.Configuration;
using System.IO;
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
			XmlDocument doc = new XmlDocument();
			try
			{
				doc.Load(filename);
			}
			catch (Exception)
			{
				return false;
			}
			return setDocument(doc, filename);
		}

		//Key maps to key attribute value in 
		// Changes are not saved permanently with this call
		public bool SetValue(string key, string value, string currentNode)
		{
			if (!documentLoaded)
				return false;
			XmlElement element = findElement(key, currentNode);
			if (element == null)
			{
				if (node == null)
					node = xmlDoc.DocumentElement.AppendChild(xmlDoc.CreateElement(currentNode));
				element = (XmlElement)node.AppendChild(xmlDoc.CreateElement("add"));
				element.SetAttribute("key", key);
			}
			element.SetAttribute("value", value);
			return true;
		}

		public string GetValue(string key, string currentNode)
		{
			string strReturn = "";
			XmlElement element = findElement(key, currentNode);
			if (element != null)
				strReturn = element.GetAttribute("value");
			return strReturn;
		}

		/// <summary>
		/// Writes the in-memory document to disk. This is what makes SetValue and removeElement
		/// changes last.
		/// </summary>
		public void saveXmlDoc(string filename)
		{
			xmlDoc.Save(filename);
			docName = filename;
		}

		public bool removeElement(string elementKey, string currentNode)
		{
			XmlElement element = findElement(elementKey, currentNode);
			if (element == null)
				return false;
			node.RemoveChild(element);
			return true;
		}

		/// <summary>
		/// Saves the document encrypted with password (AES, key derived from the password and a random
		/// salt); with saveClearText it is saved as plain XML instead.
		/// </summary>
		public bool saveXmlDocWithEncryption(string password, string filename, bool saveClearText)
		{
			if (!documentLoaded)
				return false;
			if (saveClearText)
			{
				saveXmlDoc(filename);
				return true;
			}
			byte[] salt = new byte[16];
			RandomNumberGenerator.Create().GetBytes(salt);
			using (Aes aes = createAes(password, salt))
			using (FileStream file = File.Create(filename))
			{
				file.Write(salt, 0, salt.Length);
				using (CryptoStream crypto = new CryptoStream(file, aes.CreateEncryptor(), CryptoStreamMode.Write))
					xmlDoc.Save(crypto);
			}
			docName = filename;
			return true;
		}

		/// <summary>
		/// Loads a document saved by saveXmlDocWithEncryption; with loadClearText the file is read as plain
		/// XML. A wrong password or a damaged file gives false and keeps the current document.
		/// </summary>
		public bool loadXmlDocWithEncryption(string password, string filename, bool loadClearText)
		{
			if (loadClearText)
				return loadXmlDoc(filename);
			XmlDocument doc = new XmlDocument();
			try
			{
				using (FileStream file = File.OpenRead(filename))
				{
					byte[] salt = new byte[16];
					if (file.Read(salt, 0, salt.Length) != salt.Length)
						return false;
					using (Aes aes = createAes(password, salt))
					using (CryptoStream crypto = new CryptoStream(file, aes.CreateDecryptor(), CryptoStreamMode.Read))
						doc.Load(crypto);
				}
			}
			catch (Exception)
			{
				return false;
			}
			return setDocument(doc, filename);
		}

		private bool setDocument(XmlDocument doc, string filename)
		{
			if (doc.DocumentElement == null)
				return false;
			xmlDoc = doc;
			docName = filename;
			node = null;
			documentLoaded = true;
			return true;
		}

		/// <summary>
		/// Finds the entry with the key attribute elementKey under the first element named currentNode, which
		/// becomes node.
		/// </summary>
		private XmlElement findElement(string elementKey, string currentNode)
		{
			if (!documentLoaded)
				return null;
			node = xmlDoc.GetElementsByTagName(currentNode)[0];
			if (node == null)
				return null;
			foreach (XmlNode child in node.ChildNodes)
				if (child is XmlElement && ((XmlElement)child).GetAttribute("key") == elementKey)
					return (XmlElement)child;
			return null;
		}

		private static Aes createAes(string password, byte[] salt)
		{
			Aes aes = Aes.Create();
			Rfc2898DeriveBytes key = new Rfc2898DeriveBytes(password, salt, 10000);
			aes.Key = key.GetBytes(32);
			aes.IV = key.GetBytes(16);
			return aes;
		}
	}
}
