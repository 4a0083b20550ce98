/*
 * Builds the column descriptors for PagedDataGrid from localized string lookups, then adjusts the
 * colour, display format, header and visibility of selected grid columns. All the work is gated by
 * LocalizationHelper.LocalizedStrings.IsEnabled(680); when that returns false, the grid is left
 * exactly as it was. Each descriptor is a Dictionary<string, string> whose keys and values all
 * come from the text delegate, and the finished list is assigned to PagedDataGrid.ColumeHead in
 * one step. The styling pass then looks columns up by the same strings that the descriptors store
 * under text(19238), so it has to run after that assignment. TaxCardInstance is only read, and
 * only to decide whether, and with which value, some descriptors get an extra text(26152) entry.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Alritec.Framework.Plugin.Core;
using Alritec.Framework.Plugin.Core.Controls;

namespace Alritec.Fwkp.Fpkj.Form.FPFZ
{
    public partial class FaPiaoChaXun_FPFZ : DockForm
    {
        /// <summary>
        /// Runs top to bottom with no loops. It fills the descriptor list, hands it to the grid,
        /// and only then styles the resulting columns. Nothing is returned. The effects are the new
        /// ColumeHead value and the changes to the DefaultCellStyle, HeaderText and Visible
        /// properties of the named columns.
        /// </summary>
        private void BuildInvoiceGrid()
        {
            // Binds the method group GetString to a delegate, so every text(n) below is a separate
            // call to the localized string source. The same id can be looked up many times, for
            // example text(19204) once per descriptor. Nothing here caches the result apart from
            // the six width variables.
            Func<int, string> text = LocalizationHelper.LocalizedStrings.GetString;
            // When this check fails, the whole method does nothing: no descriptors, no ColumeHead
            // assignment and no column styling. When it passes, every step below runs in order.
            if (LocalizationHelper.LocalizedStrings.IsEnabled(680))
            {
                // Collects the descriptors in the order they are appended. That order is the order
                // ColumeHead receives them in.
                List<Dictionary<string, string>> list = new List<Dictionary<string, string>>();
                // A single variable is reused for every descriptor, but each block gives it a new
                // Dictionary before filling it. That matters because the list holds references.
                // Clearing and refilling one shared instance would overwrite every descriptor
                // already added.
                Dictionary<string, string> dictionary = new Dictionary<string, string>();
                // The six values in widthA to widthF are looked up once and shared by reference
                // across many descriptors. Only these six value lookups are hoisted; every key and
                // every other value is looked up again on each use.
                string widthA = text(26056);
                string widthB = text(26064);
                string widthC = text(26072);
                string widthD = text(26080);
                string widthE = text(26088);
                string widthF = text(34984);

                // First descriptor, with the six base keys text(19204), text(19238), text(19258),
                // text(19282), text(19306) and text(19344). Dictionary.Add throws
                // ArgumentException on a duplicate key, so these key lookups must yield distinct
                // strings or building the first descriptor fails. The value stored under
                // text(19238) is the name the styling pass later searches for in
                // PagedDataGrid.Columns.
                dictionary.Add(text(19204), text(3248));
                dictionary.Add(text(19238), text(330));
                // widthC is the most common value under text(19258); widthA, widthB, widthD,
                // widthE and widthF appear on fewer descriptors.
                dictionary.Add(text(19258), widthC);
                // Every descriptor in this method stores text(19294) under text(19282); no branch
                // changes it.
                dictionary.Add(text(19282), text(19294));
                // The value under text(19306) takes one of three lookups across the descriptors:
                // text(19320) on most of them, text(19366) on a handful of early ones, and
                // text(26220) on exactly two.
                dictionary.Add(text(19306), text(19320));
                // Every descriptor in this method stores text(19366) under text(19344).
                dictionary.Add(text(19344), text(19366));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                // Same shape as the first descriptor, except that text(19306) maps to text(19366)
                // instead of text(19320).
                dictionary.Add(text(19204), text(18774));
                dictionary.Add(text(19238), text(154));
                dictionary.Add(text(19258), widthC);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19366));
                dictionary.Add(text(19344), text(19366));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                // The name text(142) is one of the columns that later get an eight-digit
                // zero-padded number format.
                dictionary.Add(text(19204), text(3272));
                dictionary.Add(text(19238), text(142));
                dictionary.Add(text(19258), widthC);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19366));
                dictionary.Add(text(19344), text(19366));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26108));
                // Another descriptor that uses text(19366) under text(19306). None of these early
                // descriptors has a text(26152) entry.
                dictionary.Add(text(19238), text(10920));
                dictionary.Add(text(19258), widthC);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19366));
                dictionary.Add(text(19344), text(19366));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(24012));
                // First descriptor that uses widthE. From here on, widthE and widthC alternate
                // across the descriptors.
                dictionary.Add(text(19238), text(446));
                dictionary.Add(text(19258), widthE);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(3308));
                // Uses widthE together with text(19366) under text(19306), unlike its neighbours,
                // which use text(19320).
                dictionary.Add(text(19238), text(434));
                dictionary.Add(text(19258), widthE);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19366));
                dictionary.Add(text(19344), text(19366));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26120));
                dictionary.Add(text(19238), text(11318));
                dictionary.Add(text(19258), widthE);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26136));
                dictionary.Add(text(19238), text(11334));
                dictionary.Add(text(19258), widthE);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                // The next two descriptors are the only ones whose text(26152) entry depends on
                // TaxCardInstance.QYLX.ISTDQY.
                dictionary.Add(text(19204), text(24594));
                dictionary.Add(text(19238), text(14548));
                dictionary.Add(text(19258), widthC);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                // When ISTDQY is false, the text(26152) key is left out entirely rather than set
                // to another value, so this descriptor then has six entries instead of seven.
                // Reading QYLX.ISTDQY requires TaxCardInstance.QYLX to be non-null at this point.
                if (TaxCardInstance.QYLX.ISTDQY)
                {
                    dictionary.Add(text(26152), text(26170));
                }
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26184));
                dictionary.Add(text(19238), text(14680));
                dictionary.Add(text(19258), widthE);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                // Same condition as the previous descriptor, checked again rather than stored. If
                // ISTDQY could change between the two reads, the two descriptors could end up with
                // different entries.
                if (TaxCardInstance.QYLX.ISTDQY)
                {
                    dictionary.Add(text(26152), text(26170));
                }
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                // First descriptor that carries text(26152) unconditionally. It also uses widthD,
                // which otherwise appears on only two later descriptors.
                dictionary.Add(text(19204), text(3344));
                dictionary.Add(text(19238), text(3198));
                dictionary.Add(text(19258), widthD);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19366));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(3284));
                // Name text(364) is styled in the pass below with Maroon text and the display
                // format text(2344). This descriptor uses widthF, which appears here and on the
                // last five descriptors.
                dictionary.Add(text(19238), text(364));
                dictionary.Add(text(19258), widthF);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26196));
                // Uses text(19366) under text(19306) and has no text(26152) entry.
                dictionary.Add(text(19238), text(11246));
                dictionary.Add(text(19258), widthC);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19366));
                dictionary.Add(text(19344), text(19366));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26208));
                // One of only two descriptors whose text(19306) value is text(26220). Its name,
                // text(400), also gets the shared format text(19492) below.
                dictionary.Add(text(19238), text(400));
                dictionary.Add(text(19258), widthC);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(26220));
                dictionary.Add(text(19344), text(19366));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26246));
                // Name text(412) gets the same format text(19492) as text(400) and text(422).
                // Unlike those two, it stores text(19366) under text(19306) and uses widthA.
                dictionary.Add(text(19238), text(412));
                dictionary.Add(text(19258), widthA);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19366));
                dictionary.Add(text(19344), text(19366));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26264));
                // Second and last descriptor with text(26220) under text(19306). Its name,
                // text(422), completes the set of three columns formatted with text(19492).
                dictionary.Add(text(19238), text(422));
                dictionary.Add(text(19258), widthC);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(26220));
                dictionary.Add(text(19344), text(19366));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26276));
                dictionary.Add(text(19238), text(11382));
                dictionary.Add(text(19258), widthE);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26292));
                dictionary.Add(text(19238), text(14192));
                dictionary.Add(text(19258), widthC);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26304));
                // Uses widthA, and it is the start of the run in which nearly every descriptor
                // carries text(26152) mapped to text(26170).
                dictionary.Add(text(19238), text(552));
                dictionary.Add(text(19258), widthA);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26324));
                // First of several descriptors that use widthB. The next two follow the same
                // pattern.
                dictionary.Add(text(19238), text(618));
                dictionary.Add(text(19258), widthB);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26334));
                dictionary.Add(text(19238), text(598));
                dictionary.Add(text(19258), widthB);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26344));
                dictionary.Add(text(19238), text(608));
                dictionary.Add(text(19258), widthB);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26354));
                // Names text(14496), text(11292), text(14896), text(11258) and text(26414), in
                // this and the next four descriptors, are the ones recoloured Maroon in the
                // styling pass, with no format change.
                dictionary.Add(text(19238), text(14496));
                dictionary.Add(text(19258), widthC);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26366));
                dictionary.Add(text(19238), text(11292));
                dictionary.Add(text(19258), widthC);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26378));
                dictionary.Add(text(19238), text(14896));
                dictionary.Add(text(19258), widthC);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26390));
                dictionary.Add(text(19238), text(11258));
                dictionary.Add(text(19258), widthC);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26402));
                // Of the five Maroon-only columns, this is the only one whose descriptor also
                // carries text(26152).
                dictionary.Add(text(19238), text(26414));
                dictionary.Add(text(19258), widthC);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26426));
                // From here down to the DHYBZ check, each descriptor stores text(26170) under
                // text(26152) unconditionally. They differ only in their text(19204) label, their
                // text(19238) name and their width value.
                dictionary.Add(text(19238), text(514));
                dictionary.Add(text(19258), widthC);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(3296));
                dictionary.Add(text(19238), text(502));
                dictionary.Add(text(19258), widthC);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26438));
                dictionary.Add(text(19238), text(11350));
                dictionary.Add(text(19258), widthE);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26454));
                dictionary.Add(text(19238), text(11366));
                dictionary.Add(text(19258), widthE);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26470));
                dictionary.Add(text(19238), text(11280));
                dictionary.Add(text(19258), widthC);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26482));
                dictionary.Add(text(19238), text(11270));
                dictionary.Add(text(19258), widthB);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26492));
                dictionary.Add(text(19238), text(11414));
                dictionary.Add(text(19258), widthE);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26508));
                dictionary.Add(text(19238), text(11574));
                dictionary.Add(text(19258), widthE);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26524));
                dictionary.Add(text(19238), text(26536));
                dictionary.Add(text(19258), widthC);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26548));
                // Uses widthD, the second of the three descriptors that do.
                dictionary.Add(text(19238), text(11304));
                dictionary.Add(text(19258), widthD);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                // The only descriptor whose text(26152) value is chosen between two lookups rather
                // than fixed or left out.
                dictionary.Add(text(19204), text(26924));
                dictionary.Add(text(19238), text(14318));
                dictionary.Add(text(19258), widthC);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                // The comparison uses string.Equals(string), which is ordinal and case-sensitive,
                // so only an exact match with text(26952) selects text(26170). DHYBZ must be
                // non-null here, because the call is made on it; a null value would throw
                // NullReferenceException before any descriptor after this one is built.
                if (TaxCardInstance.SQInfo.DHYBZ.Equals(text(26952)))
                {
                    dictionary.Add(text(26152), text(26170));
                }
                else
                {
                    // Any other DHYBZ value stores text(26312) instead. The key is still present,
                    // so this descriptor always has seven entries.
                    dictionary.Add(text(26152), text(26312));
                }
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                // The run of fixed text(26152) descriptors resumes here. Each differs only in
                // label, name and width value.
                dictionary.Add(text(19204), text(26562));
                dictionary.Add(text(19238), text(26574));
                dictionary.Add(text(19258), widthC);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26586));
                dictionary.Add(text(19238), text(14624));
                dictionary.Add(text(19258), widthC);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26598));
                dictionary.Add(text(19238), text(14650));
                dictionary.Add(text(19258), widthC);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26610));
                dictionary.Add(text(19238), text(14612));
                dictionary.Add(text(19258), widthC);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26622));
                dictionary.Add(text(19238), text(14600));
                dictionary.Add(text(19258), widthC);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26634));
                // Uses widthB, like the other widthB descriptors above.
                dictionary.Add(text(19238), text(14816));
                dictionary.Add(text(19258), widthB);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26644));
                dictionary.Add(text(19238), text(14662));
                // Third and last use of widthD.
                dictionary.Add(text(19258), widthD);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26662));
                dictionary.Add(text(19238), text(11430));
                dictionary.Add(text(19258), widthB);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                // Start of a long run of widthE descriptors that are identical apart from their
                // text(19204) label and text(19238) name.
                dictionary.Add(text(19204), text(26672));
                dictionary.Add(text(19238), text(11398));
                dictionary.Add(text(19258), widthE);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26690));
                dictionary.Add(text(19238), text(14526));
                dictionary.Add(text(19258), widthE);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26702));
                dictionary.Add(text(19238), text(26716));
                dictionary.Add(text(19258), widthE);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26730));
                dictionary.Add(text(19238), text(14358));
                dictionary.Add(text(19258), widthE);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26738));
                dictionary.Add(text(19238), text(14342));
                dictionary.Add(text(19258), widthE);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                // The run continues unchanged. Any new descriptor inserted into it appears at that
                // position in the list handed to ColumeHead.
                dictionary.Add(text(19204), text(26754));
                dictionary.Add(text(19238), text(14436));
                dictionary.Add(text(19258), widthE);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26770));
                dictionary.Add(text(19238), text(14366));
                dictionary.Add(text(19258), widthE);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26782));
                dictionary.Add(text(19238), text(14378));
                dictionary.Add(text(19258), widthE);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26792));
                dictionary.Add(text(19238), text(14388));
                dictionary.Add(text(19258), widthE);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26802));
                dictionary.Add(text(19238), text(14398));
                dictionary.Add(text(19258), widthE);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26812));
                dictionary.Add(text(19238), text(14486));
                dictionary.Add(text(19258), widthE);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26822));
                dictionary.Add(text(19238), text(14472));
                dictionary.Add(text(19258), widthE);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26836));
                dictionary.Add(text(19238), text(14460));
                dictionary.Add(text(19258), widthE);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26848));
                dictionary.Add(text(19238), text(14330));
                dictionary.Add(text(19258), widthE);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26860));
                dictionary.Add(text(19238), text(14424));
                dictionary.Add(text(19258), widthE);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26872));
                dictionary.Add(text(19238), text(14306));
                dictionary.Add(text(19258), widthE);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26884));
                dictionary.Add(text(19238), text(14408));
                dictionary.Add(text(19258), widthE);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(26900));
                dictionary.Add(text(19238), text(13738));
                dictionary.Add(text(19258), widthE);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                // Here text(26152) is added before text(19344). The order of Add calls does not
                // affect key lookups, so this descriptor holds the same keys as the others that
                // carry text(26152).
                dictionary.Add(text(19204), text(26916));
                dictionary.Add(text(19238), text(14560));
                dictionary.Add(text(19258), widthC);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(26152), text(26170));
                dictionary.Add(text(19344), text(19366));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                // Lacks a text(26152) entry, unlike the descriptors around it.
                dictionary.Add(text(19204), text(26974));
                dictionary.Add(text(19238), text(14572));
                dictionary.Add(text(19258), widthC);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                // Same reordered Add sequence as two descriptors earlier, with text(26152) added
                // before text(19344).
                dictionary.Add(text(19204), text(26958));
                dictionary.Add(text(19238), text(314));
                dictionary.Add(text(19258), widthC);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(26152), text(26170));
                dictionary.Add(text(19344), text(19366));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                // The last five descriptors all use widthF.
                dictionary.Add(text(19204), text(27014));
                dictionary.Add(text(19238), text(14720));
                dictionary.Add(text(19258), widthF);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(34994));
                dictionary.Add(text(19238), text(14508));
                dictionary.Add(text(19258), widthF);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                // This descriptor and the next two name the columns text(13766), text(14764) and
                // text(14780), which the end of the method hides.
                dictionary.Add(text(19204), text(27030));
                dictionary.Add(text(19238), text(13766));
                dictionary.Add(text(19258), widthF);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(27042));
                dictionary.Add(text(19238), text(14764));
                dictionary.Add(text(19258), widthF);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                dictionary = new Dictionary<string, string>();
                dictionary.Add(text(19204), text(27054));
                dictionary.Add(text(19238), text(14780));
                dictionary.Add(text(19258), widthF);
                dictionary.Add(text(19282), text(19294));
                dictionary.Add(text(19306), text(19320));
                dictionary.Add(text(19344), text(19366));
                dictionary.Add(text(26152), text(26170));
                list.Add(dictionary);

                // The list is handed to the grid only after every descriptor is filled. The
                // lookups below search PagedDataGrid.Columns by names stored under text(19238), so
                // they must follow this assignment. Any name not present in the grid is skipped by
                // the null and Contains checks.
                PagedDataGrid.ColumeHead = list;

                // This indexer matches on the column Name, not on its header text. The null check
                // means a missing column is skipped quietly rather than stopping the remaining
                // styling steps.
                DataGridViewColumn column = PagedDataGrid.Columns[text(364)];
                if (column != null)
                {
                    // DefaultCellStyle is a reference to the column's own style, so changes made
                    // through the local variable apply to the column. The format string only takes
                    // effect for cell values that are formattable, such as numbers or dates; plain
                    // strings are shown as they are.
                    DataGridViewCellStyle defaultCellStyle = column.DefaultCellStyle;
                    defaultCellStyle.ForeColor = Color.Maroon;
                    defaultCellStyle.Format = text(2344);
                }
                // The next five steps only recolour text to Maroon and leave any existing format
                // alone. Each of them runs on its own, so a missing column affects only its own
                // step.
                column = PagedDataGrid.Columns[text(14496)];
                if (column != null)
                {
                    DataGridViewCellStyle defaultCellStyle2 = column.DefaultCellStyle;
                    defaultCellStyle2.ForeColor = Color.Maroon;
                }
                column = PagedDataGrid.Columns[text(11292)];
                if (column != null)
                {
                    DataGridViewCellStyle defaultCellStyle3 = column.DefaultCellStyle;
                    defaultCellStyle3.ForeColor = Color.Maroon;
                }
                column = PagedDataGrid.Columns[text(26414)];
                if (column != null)
                {
                    DataGridViewCellStyle defaultCellStyle4 = column.DefaultCellStyle;
                    defaultCellStyle4.ForeColor = Color.Maroon;
                }
                column = PagedDataGrid.Columns[text(11258)];
                if (column != null)
                {
                    DataGridViewCellStyle defaultCellStyle5 = column.DefaultCellStyle;
                    defaultCellStyle5.ForeColor = Color.Maroon;
                }
                column = PagedDataGrid.Columns[text(14896)];
                if (column != null)
                {
                    DataGridViewCellStyle defaultCellStyle6 = column.DefaultCellStyle;
                    defaultCellStyle6.ForeColor = Color.Maroon;
                }
                // Name text(142) gets a format built from eight zeros.
                column = PagedDataGrid.Columns[text(142)];
                if (column != null)
                {
                    DataGridViewCellStyle defaultCellStyle7 = column.DefaultCellStyle;
                    // "00000000" is a custom numeric format that pads to at least eight digits.
                    // For example, 123 displays as 00000123, while 123456789 keeps all nine digits
                    // because the zeros set only a minimum. It has no effect if the cell holds a
                    // string.
                    defaultCellStyle7.Format = new string('0', 8);
                }
                // The three columns text(400), text(412) and text(422) all receive the same format
                // lookup, text(19492), without any colour change.
                column = PagedDataGrid.Columns[text(400)];
                if (column != null)
                {
                    DataGridViewCellStyle defaultCellStyle8 = column.DefaultCellStyle;
                    defaultCellStyle8.Format = text(19492);
                }
                column = PagedDataGrid.Columns[text(412)];
                if (column != null)
                {
                    DataGridViewCellStyle defaultCellStyle9 = column.DefaultCellStyle;
                    defaultCellStyle9.Format = text(19492);
                }
                column = PagedDataGrid.Columns[text(422)];
                if (column != null)
                {
                    DataGridViewCellStyle defaultCellStyle10 = column.DefaultCellStyle;
                    defaultCellStyle10.Format = text(19492);
                }
                // Unlike the steps above, these last three check with Contains before indexing.
                // Each column found has its header replaced and is then hidden; the column and its
                // cell values stay in the grid.
                if (PagedDataGrid.Columns.Contains(text(13766)))
                {
                    // The header is set to text(27030), the same lookup that this column's
                    // descriptor stored under text(19204).
                    PagedDataGrid.Columns[text(13766)].HeaderText = text(27030);
                    PagedDataGrid.Columns[text(13766)].Visible = false;
                }
                if (PagedDataGrid.Columns.Contains(text(14764)))
                {
                    // The header is set to text(27042), again the same lookup as its descriptor's
                    // text(19204) value.
                    PagedDataGrid.Columns[text(14764)].HeaderText = text(27042);
                    PagedDataGrid.Columns[text(14764)].Visible = false;
                }
                if (PagedDataGrid.Columns.Contains(text(14780)))
                {
                    // Here the header becomes text(27928), while this column's descriptor stored
                    // text(27054) under text(19204).
                    PagedDataGrid.Columns[text(14780)].HeaderText = text(27928);
                    // Hiding only removes the column from view. It is still reachable through
                    // PagedDataGrid.Columns by the name text(14780).
                    PagedDataGrid.Columns[text(14780)].Visible = false;
                }
            }
        }
    }
}
