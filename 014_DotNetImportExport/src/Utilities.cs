using System;
using System.Xml;
using System.Xml.Linq;
using System.IO;
using SyraRex;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using IniParser;
using IniParser.Model;

namespace DotNetImportExport
{

	internal class Utilities
	{
		// A missing value names the XML element or attribute instead of faulting later.
		public static XElement RequiredElement(XElement? element, string name) =>
			element ?? throw new InvalidDataException($"The XML has no {name} element.");

		public static string RequiredValue(XAttribute? attribute, string name) =>
			attribute?.Value ?? throw new InvalidDataException($"The XML has an element with no {name} attribute.");

		// For plain configuration values rather than XML -- a missing argument is a caller contract bug, not bad data.
		public static string RequiredSetting(string? value, string name) =>
			value ?? throw new InvalidOperationException($"{name} must hold a value before this operation runs.");

		public static string ReturnResult(string errorCode, string message = "Archive created successfully",
			Exception? e = null, string? archivePath = null)
		{
			var answer = new XElement("result");
			string success = "yes";
			if (errorCode != "Success")
			{
				success = "no";
			}
			var successResult = new XAttribute("success", success);
			var outputMessage = new XAttribute("message", message);
			var errorCodeResult = new XAttribute("code", errorCode);

			if (e != null)
			{
				string errorExceptionMessage = e.Message + System.Environment.NewLine;
				errorExceptionMessage += e.StackTrace;
				var exceptionMessage = new XElement("ErrorException", errorExceptionMessage);
				answer.Add(exceptionMessage);
			}
			answer.Add(successResult);
			answer.Add(outputMessage);
			answer.Add(errorCodeResult);
			if (!string.IsNullOrWhiteSpace(archivePath))
			{
				answer.Add(new XAttribute("archivepath", archivePath));
			}
			return answer.ToString();
		}

		/// <summary>
		/// Remove UTF16 BOM if present.
		/// Prior exports (VSR-100615) may have the following in the output string: ⸮<?xml version="1.0" encoding="utf-16"?>.
		/// This might cause issues when the string is read as UTF-8 encoding in the JS and the XDocument fails to validate.
		/// Hence we need to remove the BOM before passing the string to JS.
		/// </summary>
		/// <param name="xmlString"> The input xml string </param>
		/// <returns> The xmlString without BOM (if present) </returns>
		public static string RemoveUTF16BOMIfPresent(string xmlString)
		{
			string outputString = xmlString;
			int indexOfLessThan = xmlString.IndexOf('<');
			//If there is any string other than the chracter '<' in first character of string, we need to remove that
			if (indexOfLessThan > 0)
			{
				//there is something in the string
				outputString = xmlString.Remove(0, indexOfLessThan);
			}
			return outputString;
		}

		/// <summary>
		/// This is our quick fix for handling when we get 'bad' XML and need to check for the problem.
		/// </summary>
		/// <param name="xml">The xml</param>
		/// <returns>False on bad xml.</returns>
		public static bool IsValidXML(string xml)
		{
			using (XmlReader r = XmlReader.Create(new StringReader(xml)))
			{
				try
				{
					while (r.Read())
					{
						// Ignored
					}
					return true;
				}
				catch (Exception)
				{
					return false;
				}
			}
		}

		public static FileIniDataParser GetIniFileParser()
		{
			FileIniDataParser? iniFileParser = new();
			iniFileParser.Parser.Configuration.SkipInvalidLines = true;
			iniFileParser.Parser.Configuration.AllowDuplicateKeys = true;
			iniFileParser.Parser.Configuration.AllowDuplicateSections = true;
			iniFileParser.Parser.Configuration.AllowKeysWithoutSection = true;
			return iniFileParser;
		}
		public static Encoding? GetFileEncoding(string filename)
		{
			if (!File.Exists(filename))
			{
				return null;
			}

			try
			{
				using (StreamReader reader = new StreamReader(filename, true))
				{
					reader.Read();
					return reader.CurrentEncoding;
				}
			}
			catch (Exception ex)
			{
				Logging.FSLogError(Logger.General, $"Error getting file encoding for file: [{filename}] Exception: {ex.Message}");
				return null;
			}
		}

	}// End of class Utilities
}// End of namespace DotNetImportExport
