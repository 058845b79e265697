/*
 * Runs ValidateXml under xUnit against data files found beside the test assembly. Both checks must
 * return null on success and the collected text otherwise, and one instance must give the same
 * result when validated twice. The remaining tests pin the exception messages for malformed XML
 * during validation, a missing XML file and a missing schema.
 */
using System;
using System.IO;
using Xunit;

namespace quavavio.eu.Libraries.Tests
{
    /// <summary>
    /// Runs the library's two jobs, and the error paths they rest on, on the small files beside
    /// this project.
    /// </summary>
    public class ValidateXmlTests
    {
        private static string DataFile(string name)
        {
            // Resolves the name against the running assembly's directory, so each data file has to
            // be present there.
            return Path.Combine(AppContext.BaseDirectory, name);
        }

        [Fact]
        public void CheckWellFormednessReturnsNullOrTheParserMessage()
        {
            Assert.Null(new ValidateXml(DataFile("valid.xml")).CheckWellFormedness());
            string result = new ValidateXml(DataFile("malformed.xml")).CheckWellFormedness();
            Assert.StartsWith("The 'item' start tag on line 3 position 4", result);
            Assert.EndsWith("Line 3, position 14.", result);
        }

        [Fact]
        public void ValidateXMLReturnsNullOrEveryMessageSeparatedByABlankLine()
        {
            Assert.Null(new ValidateXml(DataFile("valid.xml"), DataFile("order.xsd")).ValidateXML());
            // Splitting on a CRLF blank line gives one entry per message, so two entries mean the
            // id and quantity errors are each reported once.
            string[] messages = new ValidateXml(DataFile("invalid.xml"), DataFile("order.xsd")).ValidateXML().Split("\r\n\r\n");
            Assert.Equal(2, messages.Length);
            Assert.StartsWith("The 'id' attribute is invalid", messages[0]);
            Assert.StartsWith("The 'quantity' element is invalid", messages[1]);
        }

        [Fact]
        public void ValidateXMLCalledAgainReturnsOnlyItsOwnMessages()
        {
            ValidateXml validator = new ValidateXml(DataFile("invalid.xml"), DataFile("order.xsd"));
            // Equal results from two calls show that the first run's messages are not carried into
            // the second.
            Assert.Equal(validator.ValidateXML(), validator.ValidateXML());
        }

        [Fact]
        public void ValidateXMLThrowsTheInternalErrorForMalformedXml()
        {
            Exception exception = Assert.ThrowsAny<Exception>(() => new ValidateXml(DataFile("malformed.xml"), DataFile("order.xsd")).ValidateXML());
            Assert.StartsWith("An internal error occured in the program.", exception.Message);
            Assert.EndsWith("Exception: The 'item' start tag on line 3 position 4 does not match the end tag of 'quantity'. Line 3, position 14.", exception.Message);
        }

        [Fact]
        public void ValidateXMLThrowsCouldNotOpenForAMissingXmlFile()
        {
            Exception exception = Assert.ThrowsAny<Exception>(() => new ValidateXml(DataFile("missing.xml"), DataFile("order.xsd")).ValidateXML());
            Assert.StartsWith("Couldn't open file: " + DataFile("missing.xml") + "\r\n", exception.Message);
        }

        [Fact]
        public void ValidateXMLNamesTheSchemaOnceWhenItCannotBeOpened()
        {
            Exception exception = Assert.ThrowsAny<Exception>(() => new ValidateXml(DataFile("valid.xml"), DataFile("missing.xsd")).ValidateXML());
            Assert.StartsWith("Couldn't open file: " + DataFile("missing.xsd") + "\r\n", exception.Message);
            // A schema that cannot be opened must not also be reported as an XML file that could
            // not be opened.
            Assert.DoesNotContain("Couldn't open file: " + DataFile("valid.xml"), exception.Message);
        }
    }
}
