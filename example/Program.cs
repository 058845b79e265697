using System;
using quavavio.eu.Libraries;

namespace quavavio.eu.Libraries.Example
{
    /// <summary>
    /// The library's example: with an XML path it checks well-formedness, with an XML and an XSD
    /// path it validates the file against the schema, and it prints the result.
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            if (args.Length < 1 || args.Length > 2)
            {
                Console.WriteLine("Usage: Example <xml file> [<xsd file>]");
                return;
            }
            try
            {
                // A null result means there were no messages.
                if (args.Length == 1)
                    Console.WriteLine(new ValidateXml(args[0]).CheckWellFormedness() ?? "well-formed");
                else
                    Console.WriteLine(new ValidateXml(args[0], args[1]).ValidateXML() ?? "valid");
            }
            catch (Exception exception)
            {
                Console.WriteLine(exception.Message);
            }
        }
    }
}
