/*
 * Checks an XML file either for well-formedness alone or against an XSD schema, returning the
 * collected error text or null when nothing was reported. The constructors store the file paths in
 * fields. CheckWellFormedness needs only the XML path, while ValidateXML needs both. During
 * validation the reader settings send each schema message to a handler that appends it to a shared
 * field, which ValidateXML clears first and returns after reading the whole stream. Failures to
 * open a file are rewrapped with a message naming that file, and XmlValidationException passes
 * through the outer catches unchanged so it keeps its own wording.
 */
using System;
using System.Xml.Schema;
using System.Xml;
using System.IO;

namespace quavavio.eu.Libraries
{
    public class ValidateXml
    {
        /// <summary>
        /// Set only by the constructors; the parameterless one leaves both null, and opening then
        /// fails into the catch that reports the file cannot be opened.
        /// </summary>
        private string m_xmlfile, m_xsdfile;
        /// <summary>
        /// Holds validation messages separated by blank lines; null means none so far.
        /// </summary>
        private string validationresult = null;

        public ValidateXml()
        {
        }

        public ValidateXml(string xmlfile)
        {
            m_xmlfile = xmlfile;
        }

        public ValidateXml(string xmlfile, string xsdfile)
        {
            m_xmlfile = xmlfile;
            m_xsdfile = xsdfile;
        }

        public string CheckWellFormedness()
        {
            string result = null;
            try
            {
                using (XmlTextReader xmlreader = new XmlTextReader(m_xmlfile))
                {
                    // A null resolver stops the reader from fetching external resources the
                    // document refers to, such as a DTD.
                    xmlreader.XmlResolver = null;
                    try
                    {
                        while (xmlreader.Read())
                        {
                            // Dummy read all of it or won't find errors in later part 
                            // of the file if the first part contains no errors
                        }
                    }
                    catch (Exception exception)
                    {
                        // The read loop ends at the first parse error, so at most one message is
                        // captured; result is still null here, so it simply becomes that message.
                        if (result != null)
                            result = "\r\n\r\n" + exception.Message;
                        else
                            result += exception.Message;
                    }
                    xmlreader.Close();
                }
                // Null when the whole file parsed without error.
                return result;
            }
            catch (Exception exception)
            {
                // Parse errors are caught inside and returned as text, so this is reached mainly
                // when the file cannot be opened.
                throw new Exception("Couldn't open file: " + m_xmlfile + "\r\n\r\nEither you do not have access to read the file or the file has been deleted since it was entered in the textbox. Rechoose a file and try again. If it continues to fail, contact the author of the program found in the readme.html file.\r\n\r\nException: \r\n\r\n" + exception.Message);
            }
        }

        public string ValidateXML()
        {
            // Each run collects only its own messages.
            validationresult = null;
            try
            {
                using (FileStream stream = System.IO.File.Open(m_xmlfile, FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                        // Set the validation settings.
                        XmlReaderSettings settings = new XmlReaderSettings();
                        // A null target namespace takes the namespace from the schema file itself;
                        // an unreadable or invalid XSD throws here and is reported as an XSD open
                        // failure.
                        settings.Schemas.Add(null, m_xsdfile);
                        settings.ValidationType = ValidationType.Schema;
                        // Schemas embedded in or referenced by the document add rules, and
                        // warnings reach the handler as well as errors.
                        settings.ValidationFlags = XmlSchemaValidationFlags.ProcessInlineSchema |
                          XmlSchemaValidationFlags.ProcessSchemaLocation |
                          XmlSchemaValidationFlags.ReportValidationWarnings |
                          XmlSchemaValidationFlags.ProcessIdentityConstraints;
                        // With a handler attached, schema errors don't throw; reading continues,
                        // so messages from the whole file are collected. A malformed document
                        // still throws from Read into the catch below.
                        settings.ValidationEventHandler += new ValidationEventHandler(settings_ValidationEventHandler);
                        try
                        {
                            // Create the XmlReader object.
                            XmlReader reader = XmlReader.Create(stream, settings);

                            // Parse the file. 
                            while (reader.Read()) ;
                        }
                        catch (Exception exception)
                        {
                            throw new XmlValidationException("An internal error occured in the program. Contact the author of the program found in the readme.html file and tell him:\r\nError occured in ValidateXML, when creating the XMLReader.\r\n\r\nException: " + exception.Message);
                        }
                    }
                    catch (Exception exception)
                    {
                        // Passes the reader-stage exception out unchanged rather than relabelling
                        // it as an XSD open failure.
                        if (exception is XmlValidationException)
                            throw exception;
                        throw new XmlValidationException("Couldn't open file: " + m_xsdfile + "\r\n\r\nEither you do not have access to read the file or the file has been deleted since it was entered in the textbox. Rechoose a file and try again. If it continues to fail, contact the author of the program found in the readme.html file.\r\n\r\nException: \r\n\r\n" + exception.Message);
                    }
                    stream.Close();
                }

                // Null means the file validated without a message.
                return validationresult;
            }
            catch (Exception exception)
            {
                // Same pass-through, so only genuine XML-file failures get the XML-file message.
                if (exception is XmlValidationException)
                    throw exception;
                throw new Exception("Couldn't open file: " + m_xmlfile + "\r\n\r\nEither you do not have access to read the file or the file has been deleted since it was entered in the textbox. Rechoose a file and try again. If it continues to fail, contact the author of the program found in the readme.html file.\r\n\r\nException: \r\n\r\n" + exception.Message);
            }
        }

        /// <summary>
        /// Adds a blank line before every message but the first; messages A then B give
        /// "A\r\n\r\nB".
        /// </summary>
        private void settings_ValidationEventHandler(object sender, ValidationEventArgs e)
        {
            if (validationresult != null)
                validationresult += "\r\n\r\n" + e.Message;
            else
                validationresult += e.Message;
        }
    }

    /// <summary>
    /// Lets the catches tell already-worded validation failures apart from file-open failures.
    /// </summary>
    class XmlValidationException : Exception
    {
        public XmlValidationException(string message) : base(message) { }
    }
}
