/*
 * Appends one mail record to Pending.xml in the given folder. If the file does not exist yet, it
 * starts a new document with a PendingMails root. Each call loads the whole document, adds a Mail
 * node and saves the file back.
 */
using System.IO;
using System.Xml;

namespace CLImport
{
    /// <summary>
    /// Queues mails for the mailer: each mail is a node of Pending.xml in the mailer's folder.
    /// </summary>
    public class ImportXmlData
    {
        public class PenddingXml
        {
            public string ID { get; set; }
            public string ScheduledDateTime { get; set; }
            public string MailForm { get; set; }
            public string MailTo { get; set; }
            public string MailCC { get; set; }
            public string MailBCC { get; set; }
            public string MailImportance { get; set; }
            public string MailSubjet { get; set; }
            public string MailBody { get; set; }
            public string MailAs { get; set; }
            public string MailBodyFormat { get; set; }
            public string MailAttachmentsPath { get; set; }
            public string SentOn { get; set; }
            public string ZipAttachement { get; set; }
        }

        public void insertXmlNodePendingMail(string folderPath, PenddingXml pendingMail)
        {
            string pendingFile = folderPath + "/Pending.xml";
            XmlDocument xmlDoc = new XmlDocument();
            if (File.Exists(pendingFile))
                xmlDoc.Load(pendingFile);
            else
                xmlDoc.AppendChild(xmlDoc.CreateElement("PendingMails"));

            XmlElement mail = xmlDoc.CreateElement("Mail");
            // Each public property of PenddingXml becomes a child element named after the
            // property. Renaming a property therefore renames its element in Pending.xml.
            foreach (System.Reflection.PropertyInfo property in typeof(PenddingXml).GetProperties())
            {
                XmlElement field = xmlDoc.CreateElement(property.Name);
                // A null property is written as an empty element rather than left out, so every
                // Mail node carries the same set of child elements.
                field.InnerText = (string)property.GetValue(pendingMail) ?? "";
                mail.AppendChild(field);
            }
            // For a loaded file this appends under whatever root the file has; the root's name is
            // not checked.
            xmlDoc.DocumentElement.AppendChild(mail);
            xmlDoc.Save(pendingFile);
        }
    }
}
