/*
 * Holds board definitions as verbatim text scripts used to generate mss files. Each script is a
 * sequence of createLevelRow commands, each ended by a semicolon and made of whitespace-separated
 * key=value pairs, with one command per board square. GetText picks a script by number and returns
 * the raw text. The caller parses it and decides what the keys mean.
 */
#nullable enable
using Microsoft.Maui.Storage;
using WelmeTor;
using ChessBasis;
using PuzzlePecker;

namespace ChessKnocker {
    /// <summary>
    /// a collection of functions to generate mss files
    /// </summary>
    static class MssBrettCreation {
        /// <summary>
        /// Eight rows on squares A1, B6, C1 and D1 to H1. Only the A1 row spells out the full set
        /// of keys, including source=fork-*.pzl and tags=nf. B6 and C1 point to it with
        /// template=1A1. The five rows D1 to H1 point to the C1 row with template=1C1 and give
        /// their own lr, lrdd and pkt values, so they run from lr=700 on D1 to lr=1600 on H1. This
        /// script is public, unlike Brett1 and Brett2.
        /// </summary>
        public const string SpringerGabelnBrett1 = @"

            createLevelRow  typ=simplestPzl square=A1 tags=nf  source=fork-*.pzl numaufg=10  
                            bonus=50 bonusdd=10
                            startp=400 startpdd=400  lr=500 lrdd=62     dr=100    version=1.0   
                            pkt=10  pktdd=4     name=Springergabel target=$square; 

            createLevelRow typ=simplestPzl square=B6 template=1A1
                            lr=1000 lrdd=100    dr=99    version=1.0   
                            pkt=11 pktdd=5   bonus=60 bonusdd=10 numlevelsinrow=3;

            createLevelRow typ=simplestPzl square=C1 template=1A1 lr=500 lrdd=200 dr=99 pkt=12 pktdd=20
                                bonus=100 bonusdd=20; 
            createLevelRow typ=simplestPzl square=H1 template=1C1 lr=1600 lrdd=50  pkt=50 pktdd=25;
            createLevelRow typ=simplestPzl square=G1 template=1C1 lr=1400 lrdd=77  pkt=40 pktdd=20;
            createLevelRow typ=simplestPzl square=F1 template=1C1 lr=1000 lrdd=130 pkt=30 pktdd=20;
            createLevelRow typ=simplestPzl square=E1 template=1C1 lr=800 lrdd=150 pkt=20;
            createLevelRow typ=simplestPzl square=D1 template=1C1 lr=700 lrdd=150 pkt=15;
                    ";

        /// <summary>
        /// Eight rows covering A1 to H1. Only A1 (tags=hangingPiece, no source key) and B1
        /// (source=fork-*.pzl) are written out in full. The rest chain templates: C1, D1 and G1
        /// name 1A1, E1 names 1B1, and F1 and H1 name 1E1. So E1 and the rows after it reach back
        /// to the B1 row through two levels.
        /// </summary>
        const string Brett1 = @"

            createLevelRow    typ=simplestPzl square=A1 tags=hangingPiece   numaufg=10  bonus=50 bonusdd=10
                            startp=8000 startpdd=1000  lr=500 lrdd=62     dr=100    version=1.0   
                            pkt=10  pktdd=4     name=Hängende§Figur target=$square; 

            createLevelRow typ=simplestPzl square=B1 tags=nf   source=fork-*.pzl numaufg=10
                            startp=200 startpdd=200   lr=500 lrdd=100    dr=99    version=1.0   
                            pkt=10 pktdd=2   bonus=50 bonusdd=10
                            name=Springergabel target=$square; 

            createLevelRow typ=simplestPzl square=C1 template=1A1 tags=endgame  name=Endspiel numaufg=10; 
            createLevelRow typ=simplestPzl square=D1 template=1A1 tags=rf  name=Turmgabel numaufg=10; 
            createLevelRow typ=simplestPzl square=G1 template=1A1 tags=qf  numaufg=10   
                           startp=1 startpdd=100   lr=700 lrdd=100 
                           dr=200 pkt=25 pktdd=5 name=Damengabel; 

            createLevelRow  typ=simplestPzl square=E1 template=1B1 tags=pin   pkt=15  pktdd=5   name=Fesselung; 
            createLevelRow  typ=simplestPzl square=F1 template=1E1 tags=skewer  name=Spieß; 
            createLevelRow  typ=simplestPzl square=H1 template=1E1 tags=fork  pkt=25  pktdd=10 name=Gabel; 
                    ";

        /// <summary>
        /// Same layout as Brett1, but here A1 is the fork row and B1 filters by tags=mateIn1. C1,
        /// D1 and G1 name template 1A1, so in this script they point to the fork row. C1 uses
        /// tags=bf instead of endgame.
        /// </summary>
        const string Brett2 = @"

            createLevelRow typ=simplestPzl square=A1 tags=nf   source=fork-*.pzl numaufg=10
                            startp=200 startpdd=200   lr=500 lrdd=100    dr=99    version=1.0   
                            pkt=10 pktdd=2   bonus=50 bonusdd=10
                            name=Springergabel target=$square; 

            createLevelRow    typ=simplestPzl square=B1 tags=mateIn1   numaufg=10  bonus=70 bonusdd=10
                            startp=2000 startpdd=1000  lr=500 lrdd=100     dr=99    version=1.0   
                            pkt=10  pktdd=4     name=Matt§in§1§ target=$square; 

            createLevelRow typ=simplestPzl square=C1 template=1A1 tags=bf  name=Läufergabel numaufg=10; 
            createLevelRow typ=simplestPzl square=D1 template=1A1 tags=rf  name=Turmgabel numaufg=10; 
            createLevelRow typ=simplestPzl square=G1 template=1A1 tags=qf  numaufg=10   
                           startp=1 startpdd=100   lr=700 lrdd=100 
                           dr=200 pkt=25 pktdd=5 name=Damengabel; 

            createLevelRow  typ=simplestPzl square=E1 template=1B1 tags=pin   pkt=15  pktdd=5   name=Fesselung; 
            createLevelRow  typ=simplestPzl square=F1 template=1E1 tags=skewer  name=Spieß; 
            createLevelRow  typ=simplestPzl square=H1 template=1E1 tags=fork  pkt=25  pktdd=10 name=Gabel; 
                    ";

        /// <summary>
        /// Only num 1 is mapped, to Brett1. Any other value, including 0 or a negative, keeps the
        /// initial empty string. Callers therefore never get null here, even though the return type
        /// allows it.
        /// </summary>
        internal static string? GetText(int num) {
            var result = "";
            if (num == 1) {
                result = Brett1;
            }
            return result;
        }/// GetText
    }/// class MssBrettCreation
}/// namespace ChessKnocker
