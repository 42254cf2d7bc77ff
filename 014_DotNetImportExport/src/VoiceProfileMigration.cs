/*
 * Upgrades voice profile (.vpf) files inside an extracted archive by giving each section whose
 * name ends in "-Global" a matching "-JawsAI" sibling. UpgradeExtractedArchive finds the files,
 * UpgradeVoiceProfileFile parses each one and only appends new text to it, and the shared Result
 * counts files examined, sections added and sections left alone. IsSupportedTargetVersion is a
 * separate major-version check that the upgrade path does not call itself.
 */
using SyraRex;
using IniParser.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace DotNetImportExport
{
	/// Upgrades VoiceProfile files into a product-owned extracted archive tree before it is
	/// recorded or imported. No local profile names, commands, dictionaries, or marker files
	/// are persisted by this component.
	internal static class VoiceProfileMigration
	{
		internal const int FirstJawsAIVoiceContextMajorVersion = 2027;
		private const string GlobalContextSuffix = "-Global";
		private const string JawsAIContextSuffix = "-JawsAI";

		internal sealed class Result
		{
			internal int FilesExamined { get; set; }
			internal int SectionsAdded { get; set; }
			internal int ExistingSectionsPreserved { get; set; }
		}

		internal static bool IsSupportedTargetVersion(string installedProductVersion)
		{
			if (string.IsNullOrWhiteSpace(installedProductVersion))
			{
				return false;
			}
			// Only the part before the first dot is parsed, and NumberStyles.None rejects signs
			// and whitespace, so "2027.1.0" passes while "+2027" or " 2027" returns false.
			string major = installedProductVersion.Split('.')[0];
			return int.TryParse(
					   major,
					   NumberStyles.None,
					   CultureInfo.InvariantCulture,
					   out int majorVersion)
				   && majorVersion >= FirstJawsAIVoiceContextMajorVersion;
		}

		internal static Result UpgradeExtractedArchive(
			string reconciliationFolder,
			string installedProductName,
			bool useSchema2Layout)
		{
			var result = new Result();
			// With the schema 2 layout the folder is
			// reconciliationFolder/product/UserRoot/Settings/VoiceProfiles; without it, the
			// UserRoot level is left out.
			var voiceProfilesFolder = Path.Combine(
				useSchema2Layout
					? Path.Combine(reconciliationFolder, installedProductName, "UserRoot", "Settings")
					: Path.Combine(reconciliationFolder, installedProductName, "Settings"),
				"VoiceProfiles");

			if (!Directory.Exists(voiceProfilesFolder))
			{
				return result;
			}

			// Only top-level files are scanned, and the extension match ignores case, so ".VPF"
			// counts too.
			foreach (var voiceProfileFile in Directory.EnumerateFiles(
						 voiceProfilesFolder,
						 "*",
						 SearchOption.TopDirectoryOnly)
				.Where(path => string.Equals(
						   Path.GetExtension(path),
						   ".vpf",
						   StringComparison.OrdinalIgnoreCase)))
			{
				result.FilesExamined++;
				UpgradeVoiceProfileFile(voiceProfileFile, result);
			}

			return result;
		}

		private static void UpgradeVoiceProfileFile(string voiceProfileFile, Result result)
		{
			// The encoding found from the file's byte order mark is used both to read and to
			// append, so the added text matches the file; UTF-8 without a BOM is the fallback.
			var encoding = Utilities.GetFileEncoding(voiceProfileFile) ?? new UTF8Encoding(false);
			var text = File.ReadAllText(voiceProfileFile, encoding);
			var iniFile = Utilities.GetIniFileParser().ReadFile(voiceProfileFile, encoding);
			// Names are compared ignoring case, so an existing "foo-jawsai" stops "Foo-JawsAI"
			// from being added.
			var sectionNames = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
			foreach (var section in iniFile.Sections)
			{
				sectionNames.Add(section.SectionName);
			}

			var newLine = DetectNewLine(text);
			var newSections = new List<string>();

			var globalSources = iniFile.Sections
				.Where(section => section.SectionName.EndsWith(
					GlobalContextSuffix,
					StringComparison.OrdinalIgnoreCase))
				.ToList();
			foreach (var source in globalSources)
			{
				var sourceName = source.SectionName;
				// For "Foo-Global" this gives "Foo", while a section named only "-Global" gives an
				// empty name and is skipped.
				var baseContextName = sourceName[
					..^GlobalContextSuffix.Length];
				if (string.IsNullOrWhiteSpace(baseContextName))
				{
					continue;
				}

				var jawsAiName = baseContextName + JawsAIContextSuffix;

				// Create if absent only. If the target already exists the migration must not copy
				// fields into it (duplicate sections) nor rewrite its Parent (preserve user edits).
				if (sectionNames.Contains(jawsAiName))
				{
					result.ExistingSectionsPreserved++;
					continue;
				}

				var builder = new StringBuilder();
				builder.Append('[').Append(jawsAiName).Append(']').Append(newLine);
				foreach (var key in source.Keys)
				{
					if (string.Equals(key.KeyName, "Parent", StringComparison.OrdinalIgnoreCase))
					{
						continue;
					}
					builder.Append(key.KeyName)
						   .Append('=')
						   .Append(key.Value)
						   .Append(newLine);
				}
				// Any Parent key in the source is dropped above, so each new section ends with
				// exactly one Parent line.
				builder.Append("Parent=Global");
				newSections.Add(builder.ToString());
				// Recording the new name stops a repeated "-Global" source section from producing
				// a second copy of the same section.
				sectionNames.Add(jawsAiName);
				result.SectionsAdded++;
			}

			if (newSections.Count == 0)
			{
				return;
			}

			string prefix;
			// This leaves exactly one blank line before the new sections: none is added after a
			// blank line, one after a single line break, and two otherwise.
			if (text.EndsWith(newLine + newLine, StringComparison.Ordinal))
			{
				prefix = string.Empty;
			}
			else if (text.EndsWith(newLine, StringComparison.Ordinal))
			{
				prefix = newLine;
			}
			else
			{
				prefix = newLine + newLine;
			}

			var appendedText = prefix
							   + string.Join(newLine + newLine, newSections)
							   + newLine;
			File.AppendAllText(voiceProfileFile, appendedText, encoding);
		}

		private static string DetectNewLine(string text)
		{
			// CRLF is checked first because CRLF text also contains '\n'; a file with no line
			// breaks falls back to the platform default.
			if (text.Contains("\r\n"))
			{
				return "\r\n";
			}
			if (text.Contains('\n'))
			{
				return "\n";
			}
			if (text.Contains('\r'))
			{
				return "\r";
			}
			return Environment.NewLine;
		}
	}
}
