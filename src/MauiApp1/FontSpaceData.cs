/*
 * Groups question and choice font sizes with top margin, bar height and vertical space figures,
 * including a per-line list for choices.
 */
using WelmeTor;

namespace MauiApp1;

class FontSpaceData {

    public FontSpaceCalculator.FontSizeDef QuestionFont, ChoicesFont;
    public int TopMargin, TopBarHeightRequest, YSpaceNeeded, YSpaceAvailable;
    public Li<int> YSpaceChoicesPerLine;
}
