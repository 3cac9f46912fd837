/*
 * Encrypts and decrypts the root DistSettings element of a settings XML file in place. Both
 * methods share one TripleDES instance whose key is set in the constructor. Encryption replaces
 * the whole element with an EncryptedData element, and decryption turns the first EncryptedData
 * element back into the original XML. Each method loads, changes and saves the file, and returns
 * without saving when its expected element is absent. Running encryption on an already encrypted
 * file does nothing, because its root is no longer DistSettings.
 */
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;

namespace FileInspectionLibrary
{
    /// <summary>
    /// Keeps the distributor settings file (DistSettings.xml) encrypted between runs:
    /// its DistSettings element is replaced by a TripleDES EncryptedData element.
    /// </summary>
    public class EncryptDecryptSettings
    {
        TripleDES tdes = TripleDES.Create();

        public EncryptDecryptSettings()
        {
            // The key must be a valid TripleDES key length, so this ASCII string has to stay 16 or
            // 24 characters long.
            tdes.Key = Encoding.ASCII.GetBytes("TORVOLOR-FileInspection!");
        }

        public void SetEncryptSchedular(string settingsFilePath)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(settingsFilePath);
            XmlElement settingsElement = xmlDoc.SelectSingleNode("/DistSettings") as XmlElement;
            if (settingsElement == null)
                return;

            EncryptedXml exml = new EncryptedXml(xmlDoc);
            EncryptedData edElement = new EncryptedData();
            edElement.Type = EncryptedXml.XmlEncElementUrl;
            edElement.EncryptionMethod = new EncryptionMethod(EncryptedXml.XmlEncTripleDESUrl);
            edElement.CipherData = new CipherData();
            // Passing false encrypts the element together with its tag, not only its content; this
            // matches the XmlEncElementUrl type set above.
            edElement.CipherData.CipherValue = exml.EncryptData(settingsElement, tdes, false);
            // Passing false replaces the DistSettings element itself, so the EncryptedData element
            // becomes the document root.
            EncryptedXml.ReplaceElement(settingsElement, edElement, false);
            xmlDoc.Save(settingsFilePath);
        }

        public void SetDecryptSchedular(string settingsFilePath)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(settingsFilePath);
            XmlElement encryptedElement = xmlDoc.GetElementsByTagName("EncryptedData")[0] as XmlElement;
            if (encryptedElement == null)
                return;

            EncryptedData eData = new EncryptedData();
            eData.LoadXml(encryptedElement);
            EncryptedXml exml = new EncryptedXml();
            // The decrypted bytes are parsed as XML and take the place of the EncryptedData
            // element, which restores the DistSettings root.
            exml.ReplaceData(encryptedElement, exml.DecryptData(eData, tdes));
            xmlDoc.Save(settingsFilePath);
        }
    }
}
