/*
 * Turns cell text into formula objects, and separately parses print-title tags for a worksheet.
 * SetCellFormula stores plain text as an unresolved value. Otherwise it strips the leading '=' and
 * hands the rest to AppendFormulaTokens, which asks ClassifyFormulaToken for a kind and adds raw
 * text, a Range, or a nested group built by recursing over comma-separated arguments.
 * ClassifyFormulaToken tries the reference regexes in a fixed order and returns the deciding
 * Match, which TryGetRange reads by group name to find the worksheet and adjust indices. The
 * static regexes are shared by every call.
 */
using System;
using System.Text.RegularExpressions;
using Alritec.Framework.Plugin.Core.ExcelXml.Extensions;
namespace CellReferenceParsing {
    /// <summary> 
    /// 描述Excel默认支持的值区域、列区域、行区域，
    /// 如：RA、CA等
    /// </summary>
    internal static class CellFormulaParser {
        /// <summary>
        /// 解析简单列名类型正则表达式，如：=A1等
        /// </summary>
        private static System.Text.RegularExpressions.Regex simpleNameRegex =
            (new System.Text.RegularExpressions.Regex (@"\G(?<group1>(?<name>[a-zA-Z]+)(?<inidbraces1>\[(?<index1>[-]?\d+)\])?)(:(?<group2>(?<name>[a-zA-Z]+)(?<inidbraces1>\[(?<index1>[-]?\d+)\])?))?"));
        /// <summary>
        /// 解析行列索引范围类型正则表达式，如：R1C1:R2C2等
        /// </summary>
        private static System.Text.RegularExpressions.Regex rowColumnRegex = 
            (new System.Text.RegularExpressions.Regex (@"\G(\[(?<name>.+)\])?R(?<index1>[-]?\d+)?C(?<index2>[-]?\d+)?(:R(?<index3>[-]?\d+)?C(?<index4>[-]?\d+)?)?"))
            ;
        /// <summary>
        /// 解析列名列行索引词分离类型正则表达式，如：=A1:B1等
        /// </summary>
        private static System.Text.RegularExpressions.Regex columnRowRegex = 
            (new System.Text.RegularExpressions.Regex (@"\G(?<group1>(\[(?<name>.+)\])?(?<column>[a-zA-Z]+)(?<repeatColumn>\[(?<index1>[-]?\d+)\])?(?<rows>(?<row>(?<name>[0-9]+)(?<repeatRow>\[(?<index1>[-]?\d+)\])?)(\:(?<row>(?<name>[0-9]+)(?<repeatRow>\[(?<index1>[-]?\d+)\])?))?)?)(:(?<group2>(\[(?<name>.+)\])?(?<column>[a-zA-Z]+)(?<repeatColumn>\[(?<index1>[-]?\d+)\])?(?<rows>(?<row>(?<name>[0-9]+)(?<repeatRow>\[(?<index1>[-]?\d+)\])?)(\:(?<row>(?<name>[0-9]+)(?<repeatRow>\[(?<index1>[-]?\d+)\])?))?)?))?"))
            ;
        /// <summary>
        /// 解析打印标题行设置语句正则表达式
        /// </summary>
        private static System.Text.RegularExpressions.Regex titleRowsRegex =
            (new System.Text.RegularExpressions.Regex(@"\G\$(?<columnGroup>(?<index1>\d+)(\:(?<row>\d+))?)"));
        /// <summary>
        /// 解析打印标题列设置语句正则表达式
        /// </summary>
        private static System.Text.RegularExpressions.Regex titleColumnsRegex =
            (new System.Text.RegularExpressions.Regex(@"\G\$(?<rowGroup>(?<index2>\d+)(\:(?<repeatRow>\d+))?)"));

        /// <summary>
        /// 根据列索引、行索引获取指定的单元格
        /// </summary>
        /// <param name="worksheet">当前工作表</param>
        /// <param name="baseRow">基准行</param>
        /// <param name="relative">指示行索引是否相对于基准行</param>
        /// <param name="column">指示期望获取的列索引</param>
        /// <param name="rowIndex">指示期望获取的行索引</param>
        /// <returns>返回指定的单元格</returns>
        private static Alritec.Framework.Plugin.Core.ExcelXml.Cell GetCell (Alritec.Framework.Plugin.Core.ExcelXml.Worksheet worksheet, Alritec.Framework.Plugin.Core.ExcelXml.Row baseRow, bool relative, int column, int rowIndex) { 
            // When relative is true the row is an offset from baseRow, so a baseRow.sqZo1RWRq1 of
            // 5 with rowIndex -1 reads row 4; when false, rowIndex 4 is used as given.
            Alritec.Framework.Plugin.Core.ExcelXml.Cell cell;

            bool absolute = !relative;
            if (!absolute) {
                rowIndex = baseRow.sqZo1RWRq1 + rowIndex;
            }
            // The indexer takes the row first and the column second, the reverse of this method's
            // parameter order.
            cell = worksheet[rowIndex, column];
            return cell;
        }

        /// <summary>
        /// 解析公式字符串并增加到Excel公式语法树
        /// </summary>
        /// <param name="owner">描述当前应用的范围</param>
        /// <param name="formulaSyntaxTree">Excel公式语法树</param>
        /// <param name="formulaText">指示Excel公式的值</param>
        private static void AppendFormulaTokens (object owner, Alritec.Framework.Plugin.Core.ExcelXml.Formula formulaSyntaxTree, string formulaText) {
            System.Text.RegularExpressions.Match lastMatch;
            string groupName;
            string[] arguments;
            Alritec.Framework.Plugin.Core.ExcelXml.Formula group;
            // lastMatch is null for Category_Identifier, and only the Externals branch reads its
            // groups.
            Uo4IWl2Ln3B6aeKvT0M.FormulaTokenKind kind =
                ClassifyFormulaToken(formulaText, out lastMatch);
            switch (kind) {
            case Uo4IWl2Ln3B6aeKvT0M.FormulaTokenKind.Category_Identifier:
                // Text that matches no reference pattern is added verbatim, such as a number, an
                // operator or the empty string.
                formulaSyntaxTree.Add(formulaText);
                break;

            case Uo4IWl2Ln3B6aeKvT0M.FormulaTokenKind.Externals:
                // group1 becomes the head of a new nested Formula. The comma-separated pieces of
                // group2 are appended into that group recursively between StartGroup and EndGroup,
                // and the finished group is added to the parent as one entry. Example: "A1:B2"
                // gives head "A1" and one argument "B2".
                groupName =
                    lastMatch.Groups["group1"].Value;
                group = new Alritec.Framework.Plugin.Core.ExcelXml.Formula();
                group.Add(groupName).StartGroup();
                // An unmatched group2 has an empty Value, so Split returns one empty string, which
                // classifies as Category_Identifier and is added as empty text.
                arguments = lastMatch.Groups["group2"].Value.Split(new char[] { ',' });
                foreach (string argument in arguments) {
                    AppendFormulaTokens(owner, group, argument);
                }
                group.EndGroup();
                formulaSyntaxTree.Add (group);
                break;

            case Uo4IWl2Ln3B6aeKvT0M.FormulaTokenKind.Formula:
            case Uo4IWl2Ln3B6aeKvT0M.FormulaTokenKind.Singleton:
                // Formula and Singleton both build the Range from the whole token text rather than
                // the matched part, so any text after the matched prefix goes to the constructor
                // too.
                Alritec.Framework.Plugin.Core.ExcelXml.Range range =
                    new Alritec.Framework.Plugin.Core.ExcelXml.Range (formulaText);
                formulaSyntaxTree.Add (range);
                break;
            }
        }

        /// <summary>
        /// 判断指定字符串类型
        /// </summary>
        /// <param name="token">字符串</param>
        /// <param name="lastMatch">正则表达式匹配状态</param>
        /// <returns>返回指定字符串类型</returns>
        internal static
            Uo4IWl2Ln3B6aeKvT0M.FormulaTokenKind 
            ClassifyFormulaToken(string token, 
                      out System.Text.RegularExpressions.Match lastMatch) {
            // The first regex that matches decides the kind: columnRowRegex gives Externals,
            // simpleNameRegex gives Formula and rowColumnRegex gives Singleton. Each pattern
            // begins with \G, which pins it to the start of the token because Match is called
            // without a start index, but none is anchored at the end, so a matching prefix
            // suffices.
            System.Text.RegularExpressions.Match columnRowMatch =
                  columnRowRegex.Match (token);
            bool failed = !columnRowMatch.Success;
            if (!failed) {
                lastMatch = columnRowMatch;
                return Uo4IWl2Ln3B6aeKvT0M.FormulaTokenKind.Externals;
            }
            System.Text.RegularExpressions.Match simpleNameMatch =
                  simpleNameRegex.Match (token);
            failed = !simpleNameMatch.Success;
            if (!failed) {
                lastMatch = simpleNameMatch;
                return Uo4IWl2Ln3B6aeKvT0M.FormulaTokenKind.Formula;
            }

            System.Text.RegularExpressions.Match rowColumnMatch =
                  rowColumnRegex.Match (token);
            failed = !rowColumnMatch.Success;
            if (!failed) {
                lastMatch = rowColumnMatch;
                return Uo4IWl2Ln3B6aeKvT0M.FormulaTokenKind.Singleton;
            }

            // The out parameter must be assigned on this path as well, so callers must check the
            // kind before reading lastMatch.
            lastMatch = null;
            return Uo4IWl2Ln3B6aeKvT0M.FormulaTokenKind.Category_Identifier;
        }

        /// <summary>
        /// 应用常规单元格的公式语法树的值并标识为相应的类型
        /// </summary>
        /// <param name="current">当前的单元格</param>
        /// <param name="formulaString">单元格的公式</param>
        internal static void SetCellFormula (Alritec.Framework.Plugin.Core.ExcelXml.Cell current, string formulaString) {
            Alritec.Framework.Plugin.Core.ExcelXml.Formula formula;
            // Index 0 is read before any check, so an empty string throws IndexOutOfRangeException
            // and null throws NullReferenceException.
            bool flag = formulaString [0] == '=';
            if (!flag) {
                current.Value = formulaString;
                current.yKRpD66Ie5 = Alritec.Framework.Plugin.Core.ExcelXml.ContentType.UnresolvedValue;
                return;
            }
            // Example: "=A1:B2" is parsed as "A1:B2"; the '=' never reaches the classifier.
            formulaString = formulaString.Substring (1);
            formula =
                       new Alritec.Framework.Plugin.Core.ExcelXml.Formula();
            AppendFormulaTokens (current, formula, formulaString);
            // Each of the four kinds makes AppendFormulaTokens add exactly one top-level entry, so
            // index 0 exists. When that entry has ParameterType.Formula, the inner Formula is
            // stored instead of the wrapper built here, removing one level of nesting. The 'as'
            // cast yields null if the value is not a Formula.
            flag = !(formula.rnaONQv9eQ[0].ParameterType == Alritec.Framework.Plugin.Core.ExcelXml.ParameterType.Formula);
            if (!flag) {
                current.Value = formula.rnaONQv9eQ[0].Value as Alritec.Framework.Plugin.Core.ExcelXml.Formula;
                current.yKRpD66Ie5 = Alritec.Framework.Plugin.Core.ExcelXml.ContentType.Formula;
            } else {
                current.Value = formula;
                current.yKRpD66Ie5 = Alritec.Framework.Plugin.Core.ExcelXml.ContentType.Formula;
            }
        }

        /// <summary>
        /// 解析术语标识类型的工作表及索引
        /// </summary>
        /// <param name="that">描述当前应用的范围</param>
        /// <param name="lastMatch">正则匹配状态</param>
        /// <param name="range">输出的范围</param>
        /// <param name="invariantIndex">指示索引是否为正常值</param>
        /// <returns>解析成功返回true，否则返回false</returns>
        internal static bool TryGetRange (Alritec.Framework.Plugin.Core.ExcelXml.Cell that, System.Text.RegularExpressions.Match lastMatch, out Alritec.Framework.Plugin.Core.ExcelXml.Range range, bool invariantIndex) { 
            // Fails only when the match failed or no worksheet is found. Otherwise it parses the
            // index and row groups, and the out range is set to null before any early return.
            int secondIndex = 0;
            Alritec.Framework.Plugin.Core.ExcelXml.Worksheet worksheet;
            string sheetName;
            int firstIndex;
            int firstRow, repeatRow;
            bool skip;
            range = null;
            skip = lastMatch.Success;
            if (!skip) {
                return false;
            }
            // A match with a name selects the sheet by that name from that.vmethod_0(); without
            // one the sheet is taken from that.cD1p9agx4U.KOioN2mqOk.
            skip = !lastMatch.Groups["name"].Success;
            if (!skip) {
                sheetName = lastMatch.Groups["name"].Value;
                // The greedy .+ between brackets can swallow a closing bracket, as in "[Data]]A1"
                // capturing "Data]", and this branch drops that trailing ']' before the lookup.
                skip = !(sheetName.Right(1) == "]");
                if (!skip) {
                    sheetName = sheetName.Left(sheetName.Length - 1);
                }

                worksheet = that.vmethod_0()[sheetName];
            }
            else {
                worksheet = that.cD1p9agx4U.KOioN2mqOk;
            }
            skip = !(worksheet == null);
            if (!skip) {
                return false;
            }
            // ,整数的处理
            firstIndex = 0;
            secondIndex = 0;
            // The conditional operator binds after ||, so a missing or unparsable group forces
            // skip to true and the index stays 0. Only when the group matched and parsed does
            // invariantIndex decide. An index is decremented from one-based to zero-based only
            // when invariantIndex is false. Example: a rowColumnRegex match of "R3C2" gives
            // firstIndex 2 and secondIndex 1, or 3 and 2 when invariantIndex is true.
            skip = !lastMatch.Groups["index1"].Success
                || !Int32.TryParse (lastMatch.Groups["index1"].Value,
                                   System.Globalization.NumberStyles.Integer,
                                   System.Globalization.CultureInfo.InvariantCulture,
                                   out firstIndex) ? true : invariantIndex;
            if (!skip) {
                firstIndex--;
            }
            // index2 is defined only in rowColumnRegex; for other matches Groups["index2"] reports
            // Success false and secondIndex stays 0.
            skip = !lastMatch.Groups["index2"].Success
                || !Int32.TryParse (lastMatch.Groups["index2"].Value,
                                   System.Globalization.NumberStyles.Integer,
                                   System.Globalization.CultureInfo.InvariantCulture,
                                   out secondIndex) ? true : invariantIndex;
            if (!skip) {
                secondIndex--;
            }

            // Only matches whose pattern defines a "row" group, such as columnRowRegex, reach this
            // block, and row and repeatRow follow the same decrement rule.
            skip = !lastMatch.Groups["row"].Success;
            if (!skip) {
                firstRow = 0;
                repeatRow = 0;
                skip = !lastMatch.Groups["row"].Success
                    || !Int32.TryParse (lastMatch.Groups["row"].Value,
                                       System.Globalization.NumberStyles.Integer,
                                       System.Globalization.CultureInfo.InvariantCulture,
                                       out firstRow) ? true : invariantIndex;
                if (!skip) {
                    firstRow--;
                }
                skip = !lastMatch.Groups["repeatRow"].Success
                    || !Int32.TryParse (lastMatch.Groups["repeatRow"].Value,
                                       System.Globalization.NumberStyles.Integer,
                                       System.Globalization.CultureInfo.InvariantCulture,
                                       out repeatRow) ? true : invariantIndex;
                if (!skip) {
                    repeatRow--;
                }
            }
            // Unparsable index text does not cause a false return; success depends only on the
            // match and the worksheet lookup.
            return true;
        }

        /// <summary>
        /// 解析打印设置标签
        /// </summary>
        /// <param name="that">当前工作表</param>
        /// <param name="tag">打印设置标签名称</param>
        internal static void ApplyPrintTitles(Alritec.Framework.Plugin.Core.ExcelXml.Worksheet that, string tag) { 
            // Parts are matched without trimming, so "$1, $3" leaves " $3" unmatched because \G
            // fails on the leading space. Example: "$1:3" sets title rows 1 to 3 and "$2" sets
            // rows 2 to 2. The numbers are passed as written, with no one-based adjustment.
            string[] parts =
                tag.Split(new char[] { ',' });
            foreach (string part in parts) {
                System.Text.RegularExpressions.Match match =
                    titleRowsRegex.Match(part);
                bool skip =
                    !match.Success;
                bool hasEnd;
                int firstRow, lastRow, lastColumn;
                int firstColumn = 0;
                if (!skip) {
                    // A row part whose first number overflows Int32 is dropped and is not tried as
                    // a column part.
                    skip = !Int32.TryParse(match.Groups["index1"].Value,
                           System.Globalization.NumberStyles.Integer,
                           System.Globalization.CultureInfo.InvariantCulture, out firstRow);
                    if (!skip) {
                        lastRow = 0;
                        hasEnd = match.Groups["row"].Success && Int32.TryParse(match.Groups["row"].Value,
                           System.Globalization.NumberStyles.Integer,
                           System.Globalization.CultureInfo.InvariantCulture, out lastRow);
                        // A missing or unparsable end number falls back to the start, giving a
                        // single-row range.
                        if (!hasEnd) {
                            lastRow = firstRow;
                        }
                        that.PrintOptions.SetTitleRows(firstRow, lastRow);
                    }
                } else {
                    // Parts rejected by titleRowsRegex are tried with titleColumnsRegex and sent
                    // to SetTitleColumns under the same end-defaults-to-start rule.
                    match = titleColumnsRegex.Match(part);
                    skip = !match.Success || !Int32.TryParse(match.Groups["index2"].Value,
                       System.Globalization.NumberStyles.Integer,
                       System.Globalization.CultureInfo.InvariantCulture, out firstColumn);
                    if (!skip) {
                        lastColumn = 0;
                        hasEnd = match.Groups["repeatRow"].Success && Int32.TryParse(match.Groups["repeatRow"].Value,
                           System.Globalization.NumberStyles.Integer,
                           System.Globalization.CultureInfo.InvariantCulture, out lastColumn);
                        if (!hasEnd) {
                            lastColumn = firstColumn;
                        }
                        that.PrintOptions.SetTitleColumns(firstColumn, lastColumn);
                    }
                }
            }
        }
    }
}
