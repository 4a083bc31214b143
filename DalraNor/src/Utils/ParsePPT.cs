/*
 * Copies the embedded fonts of one presentation package into another with the Open XML SDK,
 * leaving fonts the target already embeds untouched. The source's embedded font list is read
 * first, and the typefaces already in the target's list are collected so that only missing ones
 * are cloned. For each cloned entry, every style's relationship id is resolved against the source
 * presentation part. That font data is streamed into a new font part of the target, and the id in
 * the clone is rewritten to the new part's id. The clone is then appended to the target list, and
 * the target is flagged to embed TrueType fonts.
 */
using System;
using MSO = Microsoft.Office.Core;
using PPT = Microsoft.Office.Interop.PowerPoint;
using OPX = DocumentFormat.OpenXml;
using OPP = DocumentFormat.OpenXml.Presentation;
using DPX = DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Packaging;
using DalraNor.WpfControl;
using System.Collections.Generic;
using System.Linq;
using DalraNor.Utils;
using System.IO;

namespace DalraNor.Utils
{
    /// <summary>
    /// Deriving from MarshalByRefObject lets callers in another AppDomain invoke this object
    /// through a proxy instead of a copy.
    /// </summary>
    [Serializable]
    public class ParsePPT: MarshalByRefObject
    {
        /// <summary>
        /// Add Embed Font
        /// </summary>
        /// <param name="sPath">"source path"</param>
        /// <param name="tPath">"target path"</param>
        public void AddEmbedFont(string sPath, string tPath)
        {
            // Both packages are opened editable, and changes to the target are saved when its
            // using block disposes it.
            using (var sDoc = DPX.PresentationDocument.Open(sPath, true))
            {
                using (var tDoc = DPX.PresentationDocument.Open(tPath, true))
                {
                    DPX.PresentationPart sPart = sDoc.PresentationPart;
                    OPP.Presentation sPre = sPart.Presentation;

                    // A source with no embedded font list has nothing to copy, so the target is
                    // left unchanged.
                    if (sPre.EmbeddedFontList == null)
                    {
                        return;
                    }

                    DPX.PresentationPart tPart = tDoc.PresentationPart;
                    OPP.Presentation tPre = tPart.Presentation;

                    if (tPre.EmbeddedFontList == null)
                    {
                        tPre.EmbeddedFontList = new OPP.EmbeddedFontList();
                    }
                    var sFontList = sPre.EmbeddedFontList;
                    var tFontList = tPre.EmbeddedFontList;

                    int originalFontsCount = tFontList.ChildElements.Count;
                    string nodeName = "typeface";
                    var defineFonts = new HashSet<string>();
                    // The first child of each font entry carries the typeface attribute, which
                    // serves as the key for deciding whether a font is already present.
                    if (originalFontsCount > 0)
                    {
                        foreach (var font in tFontList.ChildElements)
                        {
                            string typeface = font.FirstChild.GetAttribute(nodeName, string.Empty).Value;
                            defineFonts.Add(typeface);
                        }
                    }

                    List<OPX.OpenXmlElement> embedFonts = new List<OPX.OpenXmlElement>();
                    foreach (var font in sFontList.ChildElements)
                    {
                        string typeface = font.FirstChild.GetAttribute(nodeName, string.Empty).Value;
                        if (!defineFonts.Contains(typeface))
                        {
                            // Entries are deep-cloned so that rewriting relationship ids below
                            // changes only the copies, never the source document's tree.
                            embedFonts.Add(font.CloneNode(true));
                        }
                    }

                    if (embedFonts.Count > 0)
                    {
                        // Relationship id attributes live in the namespace declared under the "r"
                        // prefix on the source root; First() below throws if the source declares
                        // no such prefix.
                        var relNamespaces = sPre.NamespaceDeclarations
                            .Where(ns => ns.Key == "r")
                            .Select(ns => ns.Value);
                        foreach (var font in embedFonts)
                        {
                            try
                            {
                                // Every child after the first (the typeface) holds the
                                // relationship id of one style's data: regular, bold, italic or
                                // bold italic.
                                foreach (var fontChild in font.ChildElements.Skip(1))
                                {
                                    var attr = fontChild.GetAttribute("id", relNamespaces.First());
                                    string rId = attr.Value;

                                    var fontData = sPart.GetPartById(rId);
                                    if (fontData != null) {
                                        using (var s = fontData.GetStream(FileMode.Open, FileAccess.Read))
                                        {
                                            // Every copied font is stored as a font-data (.fntdata)
                                            // part whatever style it came from.
                                            var targetPart = tPart.AddFontPart(DPX.FontPartType.FontData);
                                            s.CopyTo(targetPart.GetStream(FileMode.Open, FileAccess.ReadWrite));

                                            // The id the target assigns to the new part replaces
                                            // the source id, because relationship ids are local to
                                            // each package part.
                                            string targetId = tPart.GetIdOfPart(targetPart);

                                            var newAttr = new OPX.OpenXmlAttribute(attr.Prefix, attr.LocalName, attr.NamespaceUri, targetId);
                                            fontChild.SetAttribute(newAttr);
                                        }
                                    }
                                }

                                // The entry is appended only after all its style ids point at
                                // target parts.
                                tFontList.Append(font);
                            }
                            catch (Exception e) {
                                throw e;
                            }
                        }

                        // Only set when at least one font was copied.
                        tPre.EmbedTrueTypeFonts = new OPX.BooleanValue(true);
                    }
                }
            }
        }
    }
}
