/*
 * Shortens a string to fit a display width by keeping its start and end and placing suffix between
 * them, measuring each character with the WPF glyph typeface at the given font size. The width of
 * the ChangePosition application resource string is reserved out of the available width. The out
 * parameter receives the full source width plus that reserved width.
 */
using System;
using System.Linq;
using System.Windows;

namespace SyreBex.Utils.Helpers
{
    public class StrHelper
    {
        /// <summary>
        /// 裁剪字符串，在最中间加省略号
        /// </summary>
        /// <param name="source"></param>
        /// <param name="width">头尾总宽度</param>
        /// <param name="face"></param>
        /// <param name="fontsize"></param>
        /// <returns></returns>
        public static string Trim(string source, string suffix, double width, System.Windows.Media.Typeface face, double fontsize,
            out double SyncFolderPositionWidth)
        {
            double imgTotalWidth = 0;
            double imgWidth = 0;
            if (string.IsNullOrEmpty(source))
            {
                SyncFolderPositionWidth = 0;
                return "";
            }
            string before = "";
            string after = "";
            // When face is null nothing is measured, and the method falls through to return suffix
            // alone, because before and after stay empty.
            if (face != null)
            {
                System.Windows.Media.GlyphTypeface glyph;
                face.TryGetGlyphTypeface(out glyph);

                // FindResource throws if there is no ChangePosition resource. The string's
                // measured width, imgWidth, is taken out of the available width.
                string predefined = Application.Current.FindResource("ChangePosition") as string;
                // Without a glyph typeface no width is measured, so the source is returned whole.
                if (glyph != null && !string.IsNullOrEmpty(predefined))
                {
                    foreach (var ch in predefined) //遍历预设字符串每个字符
                    {
                        ushort glyphIndex;
                        glyph.CharacterToGlyphMap.TryGetValue(ch, out glyphIndex); //获取该字符映射的字形索引
                        // AdvanceWidths are in em units, so multiplying by fontsize gives display
                        // units. A character missing from the map leaves glyphIndex at 0 and is
                        // measured as that glyph.
                        imgWidth += glyph.AdvanceWidths[glyphIndex] * fontsize; //获取该字形索引的宽度
                    }
                }

                if (glyph != null && !string.IsNullOrEmpty(source))
                {
                    foreach (var ch in source) //遍历预设字符串每个字符
                    {
                        ushort glyphIndex;
                        glyph.CharacterToGlyphMap.TryGetValue(ch, out glyphIndex); //获取该字符映射的字形索引
                        imgTotalWidth += glyph.AdvanceWidths[glyphIndex] * fontsize; //获取该字形索引的宽度
                    }
                }

                // 若没有超过，则返回原串
                if (imgTotalWidth <= width - imgWidth)
                {
                    // The reported width includes the reserved resource width.
                    SyncFolderPositionWidth = imgTotalWidth + imgWidth;
                    return source;
                }

                // 若超过，则取一半宽度，截取前面串
                double effectiveWidth = width;
                // From here on the source does not fit, so it is cut around the suffix.
                if (glyph is object)
                {
                    double beforeWidth = 0;
                    double afterWidth = 0;
                    if (!string.IsNullOrEmpty(suffix))
                    {
                        foreach (var ch in suffix)
                        {
                            ushort glyphIndex;
                            glyph.CharacterToGlyphMap.TryGetValue(ch, out glyphIndex);
                            afterWidth += glyph.AdvanceWidths[glyphIndex] * fontsize;
                        }
                    }

                    // Each side gets half of what remains after the suffix and the reserved width.
                    // For example, width 100, suffix width 10 and reserved width 0 give 45 per
                    // side; with 8-unit characters, the loop keeps 5 leading characters (40),
                    // because a sixth would reach 48.
                    effectiveWidth = (effectiveWidth - afterWidth - imgWidth) / 2;
                    // Because the whole source is wider than the space for both halves, the loop
                    // always stops at a character that does not fit, so before is always assigned.
                    if (effectiveWidth > 0)
                    {
                        beforeWidth = 0;
                        string strBefore = string.Empty;
                        foreach (var ch in source)
                        {
                            ushort glyphIndex;
                            //获取该字符映射的字形索引
                            glyph.CharacterToGlyphMap.TryGetValue(ch, out glyphIndex);
                            //获取该字形索引的宽度
                            double thischWidth = glyph.AdvanceWidths[glyphIndex] * fontsize;
                            if (beforeWidth + thischWidth > effectiveWidth)
                            {
                                before = strBefore;
                                break;
                            }

                            strBefore += ch;
                            beforeWidth += thischWidth;
                        }
                    }
                    else
                    {
                        // When there is no room for either side, suffix alone is returned if the
                        // full width exceeds it; otherwise "..." is returned.
                        SyncFolderPositionWidth = imgTotalWidth + imgWidth;
                        if (width > afterWidth)
                        {
                            return suffix;
                        }

                        return "...";
                    }

                    // 取后面一部分
                    string desourse = Daoxu(source);
                    // The tail is taken from the reversed source, using the same per-side budget,
                    // so in the example above it keeps the last 5 characters.
                    if (effectiveWidth > 0)
                    {
                        afterWidth = 0;
                        string strAfter = string.Empty;
                        foreach (var ch in desourse)
                        {
                            ushort glyphIndex;
                            //获取该字符映射的字形索引
                            glyph.CharacterToGlyphMap.TryGetValue(ch, out glyphIndex);
                            //获取该字形索引的宽度
                            double thischWidth = glyph.AdvanceWidths[glyphIndex] * fontsize;
                            if (afterWidth + thischWidth > effectiveWidth)
                            {
                                after = strAfter;
                                break;
                            }

                            // Each character is prepended, so after comes out in its original
                            // order even though the loop walks the string backwards.
                            strAfter = ch + strAfter;
                            afterWidth += thischWidth;
                        }
                    }
                    else
                    {
                        SyncFolderPositionWidth = imgTotalWidth + imgWidth;
                        if (width > afterWidth)
                        {
                            return suffix;
                        }

                        return "...";
                    }
                }
            }

            // The out width is the full source width plus the reserved width, not the width of the
            // returned text.
            SyncFolderPositionWidth = imgTotalWidth + imgWidth;
            return before + suffix + after;
        }

        /// <summary>
        /// 倒叙字符串
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        private static string Daoxu(string data)
        {
            // Reverses by UTF-16 char, so the end of the source can be read first.
            return (new string(data.ToCharArray().Reverse().ToArray()));
        }
    }
}
