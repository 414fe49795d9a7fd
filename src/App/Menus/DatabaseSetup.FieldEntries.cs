/*
 * Builds text blocks from looked-up templates and places them in a shared StringBuilder. The
 * blocks depend on which numbered fields (1 to 9) the signature object for module 3 defines, and
 * on a flag in a data row. Each method appends a template, then fills its placeholders with
 * StringBuilder.Replace. Replace scans the whole builder, so matching placeholders in text
 * appended earlier are substituted as well.
 */
#pragma warning disable
using System;
using System.Data;
using System.Text;
using System.Windows.Forms;
using DevComponents.DotNetBar;

using Unikey;

using TorlevikApi;

namespace App.Menus {
    internal static partial class DatabaseSetup {
		private static void AppendFieldEntries(StringBuilder builder, string suffix, DataRow row) {
// Saved so that the template appended below can be dropped if no numbered field exists.
int startLength = builder.Length;
builder.Append(StringTable.Lookup(595190).Replace(StringTable.Lookup(20381), StringTable.Lookup(67422)).Replace(StringTable.Lookup(19838) + TorlevikApi.Api.Replicate(StringTable.Lookup(67422), 5), StringTable.Lookup(19838)));
builder.Replace(StringTable.Lookup(596604), StringTable.Lookup(596623) + suffix);
TorlevikUi.Sig.Sig sig = TorlevikUi.Sig._SigsStatic.SigByModule((TorlevikUi.Sig._SigEnum)3);
StringBuilder columnList = new StringBuilder();
StringBuilder valueList = new StringBuilder();
StringBuilder blockList = new StringBuilder();
StringBuilder conditionList = new StringBuilder();
// Example: if only fields 2 and 5 exist, the column, value and condition lists each hold two
// entries joined by one separator. The block list holds two entries with no separator.
for (int index = 1; index <= 9; index++) {
string number = index.ToString();
if (sig.FieldList.ContainsKey(StringTable.Lookup(596640) +  number)) {
columnList.Append((columnList.Length > 0 ? StringTable.Lookup(170535) : "") + StringTable.Lookup(596659) + number + StringTable.Lookup(596676));
valueList.Append((valueList.Length > 0 ? StringTable.Lookup(170535) : "") + StringTable.Lookup(596659) + number + StringTable.Lookup(596701) + number + StringTable.Lookup(596718));
blockList.Append(StringTable.Lookup(596729) + number + StringTable.Lookup(596770) + number + StringTable.Lookup(596829) + number + StringTable.Lookup(596834));
conditionList.Append((conditionList.Length > 0 ? StringTable.Lookup(596843) : "") + StringTable.Lookup(596850) + number + StringTable.Lookup(596873) + number);
}
}
// With no numbered fields the template is cut off, and a fallback text built from the suffix is
// appended in its place.
if (columnList.Length == 0) {
builder.Length = startLength;
builder.Append(StringTable.Lookup(596952) + suffix + StringTable.Lookup(596993));
return;
}
builder.Replace(StringTable.Lookup(597002), columnList.ToString());
builder.Replace(StringTable.Lookup(597045), valueList.ToString());
builder.Replace(StringTable.Lookup(597092), blockList.ToString());
builder.Replace(StringTable.Lookup(597209), conditionList.ToString());
if (sig.FieldList.ContainsKey(StringTable.Lookup(72684) + suffix)) {
builder.Replace(StringTable.Lookup(597314), StringTable.Lookup(597331) + suffix + StringTable.Lookup(597368) + suffix + StringTable.Lookup(597403));
}
// A DBNull in this column makes Convert.ToBoolean throw rather than read as false.
if (Convert.ToBoolean(row[StringTable.Lookup(597440) + suffix + StringTable.Lookup(597465)])) {
// Runs after the list placeholders are replaced, so it also rewrites the per-number placeholders
// that those lists brought in.
for (int index = 1; index <= 9; index++) {
string number = index.ToString();
builder.Replace(StringTable.Lookup(597480) + number + StringTable.Lookup(597483), StringTable.Lookup(597492) + number + StringTable.Lookup(597515) + suffix + StringTable.Lookup(597526) + number + StringTable.Lookup(597515) + suffix + StringTable.Lookup(597547) + number + StringTable.Lookup(597562));
}
}
}

		/// <summary>
		/// Appends a second template with the same suffix and optional-field substitutions as
		/// above, but without the numbered-field lists or fallback.
		/// </summary>
		private static void AppendEntryBlock(StringBuilder builder, string suffix) {
builder.Append(StringTable.Lookup(597579).Replace(StringTable.Lookup(20381), StringTable.Lookup(67422)).Replace(StringTable.Lookup(19838) + TorlevikApi.Api.Replicate(StringTable.Lookup(67422), 5), StringTable.Lookup(19838)));
builder.Replace(StringTable.Lookup(596604), StringTable.Lookup(596623) + suffix);
TorlevikUi.Sig.Sig sig = TorlevikUi.Sig._SigsStatic.SigByModule((TorlevikUi.Sig._SigEnum)3);
if (sig.FieldList.ContainsKey(StringTable.Lookup(72684) + suffix)) {
builder.Replace(StringTable.Lookup(597314), StringTable.Lookup(597331) + suffix + StringTable.Lookup(597368) + suffix + StringTable.Lookup(597403));
}
}
}
}
