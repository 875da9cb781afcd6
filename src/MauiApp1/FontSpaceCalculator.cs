/*
 * Picks fonts and vertical spacing so a question and up to six answer choices fit between the
 * question's start position and the bottom of the available screen height. FontsForQuestion is the
 * entry point. It measures the question with each font from widest to narrowest, then frees space
 * by shrinking the top margin and top bar and by trying other choice fonts, and returns the result
 * as a FontSpaceData. Line counts are estimated from character counts times a font's width factor,
 * set against a characters-per-line figure derived from the screen width. Heights come from each
 * FontSizeDef's table for one, two or three lines.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Devices;
using PuzzlePecker;
using WelmeTor;
using System;
using System.Collections.Generic;
using System.Linq;
using MauiApp1;

namespace MauiApp1
{
    internal class FontSpaceCalculator
    {

        /// <summary>
        /// Cache for DefaultFontForChoices, null until that property is first read; after that it
        /// is never recomputed, even if the screen measures change.
        /// </summary>
        private FontSizeDef? defaultFontForChoices;
        private const int baseFontSize = 14;
        private const int defaultTopMargin = 5;
        private const int defaultTopBarHeight = 32;
        /// <summary>
        /// Ordered from widest to narrowest total width factor; both fitting loops in
        /// FontsForQuestion rely on this order.
        /// </summary>
        private readonly Li<FontSizeDef> fontsWithWidth;
        /// <summary>
        /// The initializer value 8 does not last, because the constructor overwrites it with the
        /// page's value.
        /// </summary>
        public int YSpaceSafetyDiu { get; set; } = 8;
        private readonly FontSizeDef openSans16;
        private readonly FontSizeDef openSans14;
        private readonly FontSizeDef barlowRegular;
        private readonly FontSizeDef semiCondensed;
        private readonly FontSizeDef normalCondensed;
        private readonly FontSizeDef extraCondensed;
        private DisplayMeasures Honor8_480EmuDisplayMeasures;
        private readonly MainPage mainPage;
        private const string openSans = "OpenSans-Regular.ttf";

        internal FontSpaceCalculator(MainPage mainPage) {
            this.mainPage = mainPage;
            fontsWithWidth = new Li<FontSizeDef>() {
                    new FontSizeDef(openSans, 1.0916179337231968, 80, 67, 57, 45, true, 16),
                    new FontSizeDef(openSans, 1.0916179337231968, 70, 59, 55, 40, true),
                    new FontSizeDef("Barlow-Regular.ttf", 1, 70, 50, 50, 35, true),
                    new FontSizeDef("BarlowSemiCondensed-Regular.ttf", 0.8869395711500975, 65, 50, 50, 35),
                    new FontSizeDef("BarlowCondensed-Regular.ttf", 0.7738791423001949, 65, 50, 50, 35),
                    new FontSizeDef("SofiaSansExtraCondensed-Regular.ttf", 0.6647173489278753, 65, 50, 45, 35)
            };
            YSpaceSafetyDiu = mainPage.YSpaceSafetyDiu;
            MainPage.GetRealHeightForApp();
            // The first two fonts are taken by position, the others by name. "BarlowCondensed"
            // does not match "BarlowSemiCondensed", so each name lookup finds exactly one entry.
            this.openSans16 = fontsWithWidth.First();
            this.openSans14 = fontsWithWidth.Skip(1).First();
            this.barlowRegular = fontsWithWidth.FirstOrDefault(f => f.Name.Contains("Barlow-Regular"));
            this.semiCondensed = fontsWithWidth.FirstOrDefault(f => f.Name.Contains("SemiCondensed"));
            this.normalCondensed = fontsWithWidth.FirstOrDefault(f => f.Name.Contains("BarlowCondensed"));
            this.extraCondensed = fontsWithWidth.FirstOrDefault(f => f.Name.Contains("ExtraCondensed"));
            // The reference values are given for a field size of 34 and are scaled to the page's
            // current FeldSize by DisplayMeasures.
            this.Honor8_480EmuDisplayMeasures = new DisplayMeasures(25, 33, 0, 34, 127,
                (float)mainPage.FeldSize, 357, 70);
        }

        /// <summary>
        /// Returns the question font, choice font, top margin, top bar height and per-row choice
        /// heights for one question. Any exception falls back to DefaultFontSpaceData.
        /// </summary>
        public FontSpaceData FontsForQuestion(string labelText, Question q) {
            try {
                FontSizeDef fChoices = DefaultFontForChoices;
                int topMargin = defaultTopMargin;
                int topBarHeight = defaultTopBarHeight;
                int nQLines = 1;        // minimum
                int ySpaceNeeded = 0;
                // Choice heights are measured once with the default choice font; only the fallback
                // loop further down measures them again.
                var ySpaceChoices = GetYSpaceChoices(fChoices, q);
                int finalSpaceAvail = YSpaceForQuestionAndChoicesDiu;
                FontSizeDef? finalFSd = null;
                // If no font breaks the loop, finalFSd ends as the narrowest font and topMargin
                // ends at 5 - 12 = -7. The last measure used -5, because the decrement runs after
                // each measure.
                foreach (FontSizeDef fsd in fontsWithWidth) {
                    finalFSd = fsd;
                    (ySpaceNeeded, nQLines) = GetYSpaceQuestion(fsd, labelText, topMargin);
                    ySpaceNeeded += ySpaceChoices.Sum();
                    ySpaceNeeded += YSpaceSafetyDiu;
                    // Once the question takes one line, a narrower font cannot shorten it, so the
                    // loop stops even if the total does not fit.
                    if (ySpaceNeeded <= finalSpaceAvail || nQLines == 1) {
                        // it fits or it is the minimum needed
                        break;
                    }
                    // choose next font size
                    topMargin -= 2;
                    // Each narrower step takes 2 from the top margin, which the next measure of
                    // the question counts, so no space is added here. After four steps the margin
                    // is 5 - 8 = -3.
                }
                // Instead of measuring again, the gap between the current margin and -10 is
                // credited to the available space. A margin of 5 adds 15, and the end-of-loop -7
                // adds 3.
                if (ySpaceNeeded > finalSpaceAvail && topMargin > -10) {
                    finalSpaceAvail += 10 + topMargin;
                    topMargin = -10;
                }
                // Shrinking the top bar from 32 to 20 frees 12 units.
                if (ySpaceNeeded > finalSpaceAvail) {
                    topBarHeight = 20;
                    finalSpaceAvail += 12;
                }


                if(ySpaceNeeded > finalSpaceAvail) {
                    // try smaller question font
                    int ySpaceNeededUpToChoices = ySpaceNeeded - ySpaceChoices.Sum();
                    // Takes the first font in list order whose choices fit, which may be wider
                    // than the default. If none fits, the narrowest font stays in use.
                    foreach (FontSizeDef fsd in fontsWithWidth) {
                        fChoices = fsd;
                        ySpaceChoices = GetYSpaceChoices(fChoices, q);
                        ySpaceNeeded = ySpaceNeededUpToChoices + ySpaceChoices.Sum();
                        if (ySpaceNeeded <= finalSpaceAvail) {
                            break;
                        }
                    }
                }
                // Removing the top bar frees the 20 units still left after the earlier cut, so the
                // total credited for the bar is 12 + 20 = 32.
                if (ySpaceNeeded > finalSpaceAvail) {
                    // ok, another 20 pixel
                    topBarHeight = 0;
                    finalSpaceAvail += 20;
                }
                // This is the last step. The fit is not checked again, so the returned
                // YSpaceNeeded can still exceed YSpaceAvailable. The margin drops a further 10,
                // for example from -10 to -20.
                if (ySpaceNeeded > finalSpaceAvail) {
                    // ok, another 10 pixel
                    finalSpaceAvail += 10;
                    topMargin -= 10;
                }

                // QuestionFont is never null here, because the first loop runs at least once over
                // a non-empty list.
                FontSpaceData fsp = new FontSpaceData {
                    QuestionFont = finalFSd,
                    ChoicesFont = fChoices,
                    TopMargin = topMargin,
                    TopBarHeightRequest = topBarHeight,
                    YSpaceChoicesPerLine = ySpaceChoices,
                    YSpaceNeeded = ySpaceNeeded,
                    YSpaceAvailable = finalSpaceAvail
                };
                ExLogger.Instance.LogInfo($"FSC: QnLines={nQLines} ySpaceNeed={ySpaceNeeded} ySpaceAvail={finalSpaceAvail}");
                ExLogger.Instance.LogInfo($"FSC: QF={finalFSd} TopMargin={fsp.TopMargin} TopBarHeight={fsp.TopBarHeightRequest}");
                return fsp;
            }catch(Exception ex) {
                ExLogger.Instance.LogException(ex);
                ExLogger.Instance.LogError("Taking DefaultFontSpaceData.");
                return DefaultFontSpaceData;
            }
        }

        /// <summary>
        /// Holds measures given at a reference field size, scaled into device-independent units.
        /// All results are multiplied by feldSizeInDiu / feldSize. FeldSize keeps the reference
        /// size and FeldSizeInDiu the real one.
        /// </summary>
        private class DisplayMeasures
        {
            public readonly float YSpaceOneLineChoiceDiu;

            public readonly float YSpaceTwoLineChoiceDiu;

            public readonly float YSpaceThreeLineChoiceDiu;

            public readonly float XSpaceForOneChoiceDiu;

            public readonly float FeldSize;

            public readonly float FeldSizeInDiu;

            public readonly float YStartOfQuestion;

            public readonly float YSpaceForQuestionAndChoices;

            internal DisplayMeasures(float ySpaceOneLineChoice, float ySpaceTwoLineChoice, float ySpaceThreeLineChoice,
                        float feldSize, float xSpaceForOneChoice, float feldSizeInDiu, float yStartOfQuestion, float ySpaceForQuestionAndChoices) {
                FeldSizeInDiu = feldSizeInDiu;
                FeldSize = feldSize;
                // Example: with feldSizeInDiu 40 and feldSize 34, the factor is about 1.176, so a
                // one-line choice height of 25 becomes about 29.4.
                float factor = feldSizeInDiu / feldSize;
                YSpaceOneLineChoiceDiu = ySpaceOneLineChoice * factor;
                YSpaceTwoLineChoiceDiu = ySpaceTwoLineChoice * factor;
                YSpaceThreeLineChoiceDiu = ySpaceThreeLineChoice * factor;
                XSpaceForOneChoiceDiu = xSpaceForOneChoice * factor;
                YStartOfQuestion = yStartOfQuestion * factor;
                YSpaceForQuestionAndChoices = ySpaceForQuestionAndChoices * factor;
            }
        }

        /// <summary>
        /// Computed lazily by measuring a fixed sample question against the current screen height.
        /// </summary>
        public FontSizeDef DefaultFontForChoices {
            get {
                if(defaultFontForChoices == null) {
                    Question q = new Question(new WelrelorPuzzleBase("TR=0;C=0;TT=0;P=j-MoyXm,FRAGE:Weiß zog ...... Ist Schwarz matt oder sieht das bloß so aus?%\\\\y%\\\\i Ja, sieht man doch.%\\\\i Nein, \r\n                        Schwarz kann den Turm, der Schach gibt, schlagen.%\\\\i Nein, der König kann leicht ausweichen.\r\n                        %\\\\i Nein, Schwarz kann eine Figur dazwischen stellen.%\\\\z %^ANTWORT:a.%^Sachgebiet:matt, \r\n                        matt_gl%^Fen:8/R7/1p6/k1b5/P4p2/2P1p3/1P6/7K b - - 0 1%^Level:2%^Extra_2:  testmatt %",0));
                    (int ySpaceOfQ, int nLinesOfQ) = GetYSpaceQuestion(openSans16, "Schwarz am Zug - " + q.Text, defaultTopMargin);
                    defaultFontForChoices = semiCondensed;
                    int yChoices = 0;
                    // Uses the first font whose question-plus-choices total is strictly below the
                    // available height. The search stops at the semi-condensed font either way, so
                    // the two narrowest fonts are never the default. The assignment before the
                    // loop is always overwritten, because the list is never empty.
                    foreach(FontSizeDef fsd in fontsWithWidth) {
                        defaultFontForChoices = fsd;
                        yChoices = GetYSpaceChoices(fsd, q).Sum();
                        if(ySpaceOfQ + yChoices < YSpaceForQuestionAndChoicesDiu) {
                            break;
                        }
                        if(fsd == semiCondensed) {
                            break;
                        }
                    }
                    ExLogger.Instance.LogInfo($"DefaultFontForChoices={defaultFontForChoices} Max ySpaceChoices={yChoices}");
                }
                return defaultFontForChoices;
            }
        }

        /// <summary>
        /// Describes one font at one size: how wide it is relative to the base, and how tall two or
        /// three choice lines are, both in a comfortable height and a minimum height.
        /// </summary>
        public class FontSizeDef
        {
            public readonly string ShortName;
            public readonly string Name;
            public readonly double WidthFaktor;
            public readonly int FontSize;
            public readonly double SizeFaktor;
            public readonly double TotalWidthFaktor;
            public readonly int ThreeLinesPerfectHeightDiu;
            public readonly int ThreeLinesMinHeightDiu;
            public readonly int TwoLinesPerfectHeightDiu;
            public readonly int TwoLinesMinHeightDiu;
            /// <summary>
            /// When true, heights come from the "perfect" columns, otherwise from the "min"
            /// columns. It is set only for the OpenSans and Barlow-Regular entries.
            /// </summary>
            private bool shallUsePerfectYSpace;
            private const int minLineHeightChoicesDiu = 35;

            internal FontSizeDef(string name, double faktor,
                        int threeLinesPerfectHeight, int threeLinesMinHeight,
                        int twoLinesPerfectHeight, int twoLinesMinHeight, bool usePerfectYSpace = false, int size = baseFontSize) {
                this.Name = name;
                this.WidthFaktor = faktor;
                this.FontSize = size;
                // Example: size 16 gives SizeFaktor 16/14 ≈ 1.143, and with width factor 1.0916
                // the TotalWidthFaktor is about 1.248.
                this.SizeFaktor = 1.0 * FontSize / baseFontSize;
                this.TotalWidthFaktor = this.SizeFaktor * WidthFaktor;
                ThreeLinesPerfectHeightDiu = threeLinesPerfectHeight;
                ThreeLinesMinHeightDiu = threeLinesMinHeight;
                TwoLinesPerfectHeightDiu = twoLinesPerfectHeight;
                TwoLinesMinHeightDiu = twoLinesMinHeight;
                this.shallUsePerfectYSpace = usePerfectYSpace;
                if (Name.Contains("OpenSans")) {
                    ShortName = $"OSa{FontSize}";
                } else if(Name.Contains("Sofia")) {
                    ShortName = $"SofEx{FontSize}";
                }else {
                    // For example, "BarlowSemiCondensed-Regular.ttf" captures "Semi" and gives
                    // "BarSemi", and "Barlow-Regular.ttf" gives "BarRegu".
                    var m = System.Text.RegularExpressions.Regex.Match(Name, "^Barlow-?(.{4})");
                    if (m.Success) {
                        ShortName = "Bar" + m.Groups [1].Value;
                    } else {
                        ShortName = Name;
                    }
                }
            }

            public override string ToString() {
                return $"{Name} Sz={FontSize}";
            }

            public int TopMargin { get; set; }

            /// <summary>
            /// X holds the perfect height and Y the minimum height, as built in
            /// GetYSpaceVAPointOfNLines.
            /// </summary>
            public int GetYSpaceOfNLines(int nLines) {
                VAPointI vAPoint = GetYSpaceVAPointOfNLines(nLines);
                return shallUsePerfectYSpace? vAPoint.X : vAPoint.Y;
            }

            private VAPointI GetYSpaceVAPointOfNLines(int nLines) {
                VAPointI ySpaceVAPoint;
                // A single line uses 35 whatever the perfect-space setting.
                if (nLines == 1) {
                    ySpaceVAPoint = new VAPointI(minLineHeightChoicesDiu, minLineHeightChoicesDiu);
                } else if (nLines == 2) {
                    ySpaceVAPoint = new VAPointI(TwoLinesPerfectHeightDiu, TwoLinesMinHeightDiu);
                } else if (nLines == 3) {
                    ySpaceVAPoint = new VAPointI(ThreeLinesPerfectHeightDiu, ThreeLinesMinHeightDiu);
                } else {
                    // More than three lines scale the three-line heights by nLines/3; for example,
                    // 4 lines of a 70-unit font give about 93. Zero lines, which come from an
                    // empty choice row, also land here, with a factor of 0.
                    ySpaceVAPoint = new VAPointI(ThreeLinesPerfectHeightDiu, ThreeLinesMinHeightDiu);
                    ySpaceVAPoint.MultiplyBy(1.0 * nLines / 3);
                }
                return ySpaceVAPoint;
            }
        }

        /// <summary>
        /// Estimates how many lines the longest choice in a row needs. Each choice column gets the
        /// share XSpaceForOneChoiceDiu / TotalScreenWidthInDiu of the screen-wide
        /// characters-per-line count. An empty row gives 0 lines.
        /// </summary>
        private int GetNLinesOfChoice(FontSizeDef fChoices, IEnumerable<string> choices) {
            int nLinesOfChoice = 0;
            if (choices.Any()) {
                int maxLettersNeeded = (int)(choices.Max(c => c.Length) * fChoices.TotalWidthFaktor);
                // Example: a width of 400 gives 57 characters per line. A choice column of 164
                // gives a share of 0.41, so about 23.4 characters fit per choice line. A
                // 40-character choice in a 0.887-width font counts as 35 characters and needs 2
                // lines.
                nLinesOfChoice = (int)Math.Ceiling(1.0 * maxLettersNeeded / GetDefaultCharactersPerLine() / (1.0 * XSpaceForOneChoiceDiu / TotalScreenWidthInDiu));
            }
            return nLinesOfChoice;
        }

        private int GetYSpaceOfChoice(FontSizeDef fChoices, IEnumerable<string> choices) {
            int nLines = GetNLinesOfChoice(fChoices, choices);
            int ySpace = fChoices.GetYSpaceOfNLines(nLines);
            ExLogger.Instance.LogInfo($"Choices nLines={nLines} ySpace={ySpace}");
            return ySpace;
        }

        /// <summary>
        /// Choices are laid out as three rows of two; any choice after the sixth is not measured. A
        /// null question or null choices yields an empty list, whose sum is 0.
        /// </summary>
        private Li<int> GetYSpaceChoices(FontSizeDef fChoices, Question q) {
            Li<int> ySpaceChoicesPerLine = new Li<int>();
            if (q?.Choices != null) {
                ySpaceChoicesPerLine.Add(GetYSpaceOfChoice(fChoices, q.Choices.Take(2)));
                ySpaceChoicesPerLine.Add(GetYSpaceOfChoice(fChoices, q.Choices.Skip(2).Take(2)));
                ySpaceChoicesPerLine.Add(GetYSpaceOfChoice(fChoices, q.Choices.Skip(4).Take(2)));
                ExLogger.Instance.LogInfo($"FSC: ySpaceChoices={ySpaceChoicesPerLine.Sum()}");
            }
            return ySpaceChoicesPerLine;
        }

        private Tuple<int, int> GetYSpaceQuestion(FontSizeDef fsd, string labelText, int topMargin = defaultTopMargin) {
            // ySpaceQuestion ist der Platz für die Fragezeilen
            // topMargin ist der Platz über der Frage.
            // minLinesForChoices ist der Platz unter der Frage.
            int minLinesForChoices = 9;
            int nLinesNeeded = GetLinesNeeded(labelText, fsd.TotalWidthFaktor);
            // Example: FeldSize 40 gives a line height of 26.64, and 3 lines at 16pt (factor
            // 1.143) come to 91. Adding margin 5 and 9 gives 105.
            return new Tuple<int, int>((int)(nLinesNeeded * LineHeightDiu * fsd.SizeFaktor) + topMargin + minLinesForChoices, nLinesNeeded);
        }

        private int GetLinesNeeded(string text, double fontWidthFaktor) {
            return GetLinesNeeded(text.Length, fontWidthFaktor);
        }

        private int GetLinesNeeded(int textLength, double fontWidthFaktor) {
            // The product is divided by the whole-screen character count, then rounded up to whole
            // lines.
            return (int)Math.Ceiling(textLength * fontWidthFaktor / GetDefaultCharactersPerLine());
        }

        double LineHeightDiu {
            get {
                // The line height follows the page's field size, and GetYSpaceQuestion scales it
                // further by the font's size factor.
                return 0.666 * mainPage.FeldSize;
            }
        }

        private int GetDefaultCharactersPerLine() {
            // WinUI gets about half as many characters per unit of width as the other platforms.
            // The result is truncated to an int.
            return (int)((DeviceInfo.Platform == DevicePlatform.WinUI) ? 0.075*TotalScreenWidthInDiu : 0.1425 * TotalScreenWidthInDiu);
        }

        public int GBrettWidth { get => (int)Math.Ceiling(mainPage.GBrettWidth); }
        public int YPositionOfQuestionStartDiu { get => mainPage.YPositionOfQuestionStartDiu; }
        /// <summary>
        /// The available height is truncated before the question start position is subtracted.
        /// </summary>
        public int YSpaceForQuestionAndChoicesDiu { get => (int)AvailableScreenHeightDiu - YPositionOfQuestionStartDiu; }
        /// <summary>
        /// Each of the two choice columns gets half the screen width minus a tenth of the
        /// rounded-up GBrettWidth.
        /// </summary>
        public int XSpaceForOneChoiceDiu => (int)(mainPage.ReallyAvailableScreenWidthDiu/2 - 0.10*GBrettWidth); 
        public double TotalScreenWidthInDiu => mainPage.ReallyAvailableScreenWidthDiu;
        public double AvailableScreenHeightDiu => mainPage.ReallyAvailableScreenHeightDiu;

        /// <summary>
        /// This fallback is used after an exception. It uses the semi-condensed font for both texts
        /// and fixed rows of 50, and leaves YSpaceNeeded and YSpaceAvailable unset.
        /// </summary>
        FontSpaceData DefaultFontSpaceData {
            get {
                FontSpaceData fsp = new FontSpaceData();
                fsp.QuestionFont = semiCondensed;
                fsp.ChoicesFont = semiCondensed;
                fsp.TopMargin = -10;
                fsp.TopBarHeightRequest = 26;
                fsp.YSpaceChoicesPerLine = new int[] { 50, 50, 50 }.ToLi();
                return fsp;
            }
        }
    }
}
