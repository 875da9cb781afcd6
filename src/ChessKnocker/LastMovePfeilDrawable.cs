/*
 * Draws a line with a small circle at its end from the last move's source square to its
 * destination on a GraphicsView, then fades the view according to the current animation style. It
 * also turns touches on that view into squares passed to a callback. Both directions use the same
 * mapping: file and row from the top, times square size, plus a border offset, with the board
 * inverted when black is at the bottom. Drawing happens only in two game states, and only for a
 * move object that the previous call did not draw.
 */
namespace ChessKnocker
{
    using global::ChessBasis;
    using WelmeTor;
    using MauiApp1;
    using Microsoft.Maui;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Graphics;
    using System;
    using System.Linq;

    public class LastMovePfeilDrawable : IDrawable
    {
        /// <summary>
        /// Compared by reference, so a new Move object is drawn even when it equals the previous
        /// one.
        /// </summary>
        private Move lastLastMove = null;
        private VAPointD borderDelta;
        private VAPointD inverseBorderDelta;
        private IMssGrafik grafik;
        private IMssSpiel spiel;
        private GraphicsView view;
        private Action<Feld> funcFeldClick;
        private Func<Move> funcGetLastMove;
        private Color lightColor;

        internal LastMovePfeilDrawable(IMssGrafik grafik, IMssSpiel spiel, GraphicsView view, Action<Feld> funcFeldClick, Func<Move> funcGetLastMove)
        {
            this.grafik = grafik;
            this.spiel = spiel;
            // The offsets are cached, so this must be called again whenever the border or square
            // size changes.
            BoardEdgeStyleChanged();
            this.funcFeldClick = funcFeldClick;
            this.funcGetLastMove = funcGetLastMove;
            lightColor = TintedColor(1f, (Color)ResourceHelper.FindResource(view, "LightFeldBackground"));
            this.view = view;
            view.Drawable = this;
            view.StartInteraction += OnStartInteraction;
            view.EndInteraction += OnEndInteraction;
        }

        public void BoardEdgeStyleChanged()
        {
            // The extra half square puts points on square centers; a border of 0.5 and a square
            // size of 80 give 80, so row 0, file 0 maps to (80, 80).
            var delta = (grafik.RandSizeByFeldSize + 0.5) * grafik.FeldSize;
            borderDelta = new VAPointD(delta, delta);
            inverseBorderDelta = new VAPointD(-delta, -delta);
        }

        private static Color TintedColor(float alpha, Color color)
        {
            // Lowers red and blue by 0.25 and raises green by 1; the values are not clamped here.
            return new Color(color.Red - 0.25f, color.Green + 1.0f, color.Blue - 0.25f, alpha);
        }


        private void OnStartInteraction(object Sender, TouchEventArgs evt)
        {
            var touch = evt.Touches.FirstOrDefault();
            var feld = CanvasCoordinates2Feld(touch);
            ExLogger.Instance.LogInfo($"Touch/click at {feld}");
            funcFeldClick(feld);
        }
        private void OnEndInteraction(object Sender, TouchEventArgs evt)
        {
            var touch = evt.Touches.LastOrDefault();
            var feld = CanvasCoordinates2Feld(touch);
            ExLogger.Instance.LogInfo($"Released at {feld}");
        }


        public void Draw(ICanvas canvas, RectF dirtyRect)
        {
            if (spiel.State == MssState.AufgabeOffen || spiel.State == MssState.EngineGameOn)
            {
                var animationStyle = grafik.AnimationStyle;
                ExLogger.Instance.LogInfo("ICanvas.Draw called.");
                var lastMove = funcGetLastMove();
                if (lastMove is not null && !ReferenceEquals(lastMove, lastLastMove))
                {
                    // The previous fade left the view at its end opacity, so it is reset before
                    // the new arrow is drawn.
                    view.Opacity = 1;
                    canvas.StrokeSize = (float)grafik.FeldSize / 5f;
                    canvas.StrokeColor = lightColor;
                    canvas.StrokeLineCap = LineCap.Round;
                    DrawArrowForMove(canvas, lastMove);
                    // Example: an arrow time of 1000 with BlindTyp.Blind fades to opacity 0 over
                    // max(10000, 4000) = 10000 ms.
                    view.FadeTo(animationStyle.ArrowEndOpacity(grafik.CurrBlindTyp), animationStyle.ArrowMs(grafik.CurrBlindTyp), Easing.CubicIn);
                }
                // Updated even when no move is returned, so the next move is drawn.
                lastLastMove = lastMove;
            }
        }

        private void DrawArrowForMove(ICanvas canvas, Move m)
        {
            var (a, b) = CanvasCoordinatesForMove(m);
            canvas.DrawLine((float)a.X, (float)a.Y, (float)b.X, (float)b.Y);
            var d = (float)grafik.FeldSize / 3f;
            // The circle is a third of a square wide, centered on the destination.
            canvas.DrawEllipse((float)b.X - d / 2, (float)b.Y - d / 2, d, d);
        }


        private Tuple<VAPointD, VAPointD> CanvasCoordinatesForMove(Move m)
        {
            var a = Feld2CanvasCoordinates(m.Source);
            var e = Feld2CanvasCoordinates(m.Destination);
            return new Tuple<VAPointD, VAPointD>(a, e);
        }


        private VAPointD Feld2CanvasCoordinates(Feld f)
        {
            if (grafik.PlayerAtBottom == Player.Black)
            {
                f = f.GetInversion();
            }
            var v = FeldInNumbers(f);
            v.MultiplyBy(grafik.FeldSize);
            v.Add(borderDelta);
            return v;
        }

        private Feld CanvasCoordinates2Feld(PointF pf)
        {
            var v = new VAPointD(pf.X, pf.Y);
            v.Add(inverseBorderDelta);
            v.MultiplyBy(1.0 / grafik.FeldSize);
            // Reverses Feld2CanvasCoordinates: with an offset of 80 and a size of 80, a touch at
            // (245, 90) becomes (2.06, 0.125), which rounds to file index 2 and row 0 from the
            // top, that is Reihe 7.
            var f = new Feld((Linie)Math.Round(v.X), (Reihe)(7 - Math.Round(v.Y)));
            if (grafik.PlayerAtBottom == Player.Black)
            {
                f = f.GetInversion();
            }
            return f;
        }


        /// <summary>
        /// Rows count from the top, so Reihe 7 is row 0.
        /// </summary>
        private VAPointD FeldInNumbers(Feld f) => new VAPointD((int)f.Linie, 7 - (int)f.Reihe);
    }
}
