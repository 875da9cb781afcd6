/*
 * Shows an information panel inside a given AbsoluteLayout: a bordered grid with caller-supplied
 * content above an optional bottom row holding a check box, its label and an Ok button. The
 * constructor builds these controls only when the dialog may be shown. SetView then places the
 * content and sizes and centers the container in units of a ninth of the full width, and Show
 * makes it visible and returns a task that Close completes. A dialog without the check box is
 * always shown; otherwise the read callback for Id, and in Show and SetView also ShallShowNow,
 * decide. Close stores the check box choice through the write callback.
 */
namespace ChessKnocker
{
    using WelmeTor;
    using MauiApp1;
    using Microsoft.Maui;
    using Microsoft.Maui.Controls;
    using Microsoft.Maui.Graphics;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Threading.Tasks;

    internal class InfoDlg
    {
        /// <summary>
        /// The controls whose background the constructor sets; the Ok button is left out and keeps
        /// the edge color.
        /// </summary>
        private Li<View> myViews;
        private readonly AbsoluteLayout container;
        private readonly AbsoluteLayout containersParent;
        private View view;
        private readonly IMssGrafik grafik;
        private readonly CheckBox cbDontShowAgain;
        private readonly Button btOk;
        protected readonly string Id;
        private readonly Grid grid;
        protected readonly Grid coBottom;
        private double widthRequest;
        /// <summary>
        /// Layout unit: with a full width of 900 it is 100.
        /// </summary>
        protected readonly double middleFeldSize;
        protected readonly Func<string, bool> FuncReadShallShow;
        private readonly Action<string, bool> FuncWriteShallShow;
        /// <summary>
        /// Together with a width of full width minus 1.8 units, this leaves 0.9 units on each side;
        /// at 900 the container is 720 wide, starting at x = 90.
        /// </summary>
        private const float leftBorderInFeldSize = 0.9f;
        private const float bottomHeightInFeldSize = 1.3f;
        private const float paddingInDiu = 15f;
        protected readonly BoardStyle Style;
        private readonly bool HasDontShowAgain;
        private readonly bool HasOk;
        private readonly bool HasBottom;
        /// <summary>
        /// Set to null once completed, so the result is set at most once.
        /// </summary>
        private TaskCompletionSource<bool> TaskCompletionSource = new TaskCompletionSource<bool>();

        [Flags]
        public enum AutoStyle
        {
            None = 0,
            AllBackgrounds = 1,
            AllBackgroundsButButtons = 2,
            LabelsCentered = 4
        }


        internal InfoDlg(AbsoluteLayout containersParent, AbsoluteLayout container, IMssGrafik grafik, string id, BoardStyle style, 
                            Func<string, bool> funcReadShallShow, Action<string, bool> funcWriteShallShow, 
                            bool hasDontShowAgain, bool hasOk)
        {
            HasOk = hasOk;
            HasDontShowAgain = hasDontShowAgain;
            HasBottom = HasDontShowAgain || HasOk;
            FuncReadShallShow = funcReadShallShow;
            FuncWriteShallShow = funcWriteShallShow;
            this.containersParent = containersParent;
            this.container = container;
            this.grafik = grafik;
            this.Id = id;
            this.Style = style;
            middleFeldSize = grafik.FullWidth / 9.0;
            // When this is false, no controls are built and the grid, bottom row, check box and
            // button stay null; Show and SetView repeat this test, adding ShallShowNow.
            if (ShallShowAlways || funcReadShallShow(id)) // not shown yet
            {
                widthRequest = grafik.FullWidth - 1.8f * middleFeldSize;
                Border bo;
                Label label;
                {   // container
                    {   // border
                        bo = new Border()
                        {
                            Padding = new Thickness(paddingInDiu),
                            StrokeThickness = 5,
                            Stroke = new SolidColorBrush(style.DialogEdgeColor),
                            WidthRequest = widthRequest
                        };
                        bo.Content = grid = new Grid();
                        // Removes anything previously in the container, so only this dialog's
                        // border is shown there.
                        container.Children.Clear();
                        container.Add(bo);
                    }
                    {   // bottom
                        this.coBottom = new Grid();
                        coBottom.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
                        // Columns: automatic width for the check box, then 3.5, 1 and 1.2 star
                        // shares for the label, an empty gap and the button.
                        coBottom.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(3.5, GridUnitType.Star)));
                        coBottom.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Star));
                        coBottom.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(1.2, GridUnitType.Star)));
                        {   // cbDontShowAgain
                            cbDontShowAgain = new CheckBox()
                            {
                                Margin = new Thickness(-6, 0, 0, 0),
                                IsVisible = HasDontShowAgain
                            };
                            coBottom.Add(cbDontShowAgain, 0, 0);
                        }
                        {   // label
                            label = new Label
                            {
                                Text = MainPage.Reso("Don't show this information again."),
                                VerticalTextAlignment = TextAlignment.Center,
                                IsVisible = HasDontShowAgain,
                                FontFamily = "Condensed"
                            };

                            coBottom.Add(label, 1, 0);
                        }
                        {   // Ok button
                            // Ok closes with the default result true; its text color is taken from
                            // the label.
                            btOk = new Button
                            {
                                Text = MainPage.Reso("Ok"),
                                IsVisible = HasOk,
                                Command = new Command(() => Close()),
                                TextColor = label.TextColor,
                                BackgroundColor = style.DialogEdgeColor
                            };
                            coBottom.Add(btOk, 3, 0);
                        }
                    }
                }

                myViews = new Li<View>(new View[] { bo, grid, coBottom, cbDontShowAgain, label });
                foreach (var v in myViews)
                {
                    v.BackgroundColor = style.DialogBackgroundColor;
                }
            }
        }

        /// <summary>
        /// May be called BEFORE SetView, but will only take effect AFTER it
        /// </summary>
        public Task<bool> Show()
        {
            // Uses the same test as SetView, so the container is made visible only when content
            // was actually laid out; a suppressed dialog closes at once, so its task completes.
            var task = TaskCompletionSource?.Task;
            if (ShallShowAlways || (FuncReadShallShow(Id) && ShallShowNow()))
            {
                container.IsVisible = true;
            }
            else
            {
                Close();
            }
            // The task was read before Close clears the field, so a suppressed dialog returns an
            // already completed task; calling Show after the dialog has closed returns null.
            return task;
        }

        /// <summary>
        /// Lets a subclass hold back a dialog that has the check box; the constructor does not
        /// consult it.
        /// </summary>
        protected virtual bool ShallShowNow() => true;

        public void SetView(View view, double viewsHeightInMiddleFeldSize, AutoStyle autoStyle = AutoStyle.AllBackgroundsButButtons | AutoStyle.LabelsCentered)
        {
            this.view = view;
            if (ShallShowAlways || (FuncReadShallShow(Id) && ShallShowNow()))
            {
                if (HasTitle)
                {
                    grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
                }
                grid.RowDefinitions.Add(new RowDefinition(new GridLength(viewsHeightInMiddleFeldSize * middleFeldSize)));
                if (HasBottom)
                {
                    grid.RowDefinitions.Add(new RowDefinition(new GridLength(bottomHeightInFeldSize * middleFeldSize)));
                }
                // Without a title, RowOfBottom is 1, so the content goes into row 0 and the bottom
                // row into row 1.
                grid.Add(view, 0, RowOfBottom - 1);
                if (HasBottom)
                {
                    grid.Add(coBottom, 0, RowOfBottom);
                }
                // Height in units is the content rows plus top and bottom padding plus the bottom
                // row. With units of 100 and a content height of 5, delta is 0.15 and the height
                // is 5 + 0.3 + 1.3 = 6.6 units, or 660.
                var delta = paddingInDiu / middleFeldSize;
                var heightInFeldSize = viewsHeightInMiddleFeldSize + 2 * delta + (HasBottom ? bottomHeightInFeldSize : 0f);
                // x is 0.9 units, and y centers the height within the full width: (900 - 660) / 2
                // = 120.
                containersParent.SetLayoutBounds(container, new Rect(leftBorderInFeldSize * middleFeldSize,
                                                                    (grafik.FullWidth - heightInFeldSize * middleFeldSize) / 2.0, widthRequest,
                                                                     heightInFeldSize * middleFeldSize));
                if (autoStyle != AutoStyle.None)
                {
                    view.BackgroundColor = Style.DialogBackgroundColor;
                    var li = view.GetVisualTreeDescendants().ToLi();
                    // Removes every button and all of its own descendants from the list, so they
                    // keep their styling.
                    if (HasFlag(autoStyle, AutoStyle.AllBackgroundsButButtons))
                    {
                        var buttons = li.Where(e => e is Button).ToLi();
                        var moreDescendants = new Li<IVisualTreeElement>();
                        foreach (var button in buttons)
                        {
                            moreDescendants.AddRange(button.GetVisualTreeDescendants());
                        }
                        buttons.AddRange(moreDescendants);
                        li = li.Except(buttons).ToLi();
                    }
                    foreach (var v in li)
                    {
                        // This test does not depend on v: with LabelsCentered alone, no
                        // backgrounds change.
                        if (HasFlag(autoStyle, AutoStyle.AllBackgrounds) || HasFlag(autoStyle, AutoStyle.AllBackgroundsButButtons))
                        {
                            (v as View).BackgroundColor = Style.DialogBackgroundColor;
                        }
                    }
                    if (HasFlag(autoStyle, AutoStyle.LabelsCentered))
                    {
                        // Labels are searched again in the full tree, so labels inside buttons are
                        // centered too.
                        var labels = view.GetVisualTreeDescendants().Where(e => e is Label).ToLi();
                        foreach (var label in labels)
                        {
                            if (label is Label la)
                            {
                                la.HorizontalTextAlignment = TextAlignment.Center;
                                la.VerticalTextAlignment = TextAlignment.Center;
                            }
                        }
                    }
                }
            }
        }

        private static bool HasFlag(AutoStyle s, AutoStyle f) => Ext.HasFlag((int)s, (int)f);


        public Action FuncAtClose { get; set; }
        public void Close(bool result = true)
        {
            // Only a visible dialog writes its choice, so closing a suppressed or already closed
            // dialog stores nothing.
            if (container.IsVisible)
            {
                if (HasDontShowAgain)
                {
                    // Stores false when the box is checked and true when it is not.
                    FuncWriteShallShow(Id, cbDontShowAgain is CheckBox cb ? !cb.IsChecked : false);
                }
                container.IsVisible = false;
            }
            // Runs on every call, including repeated calls and calls for dialogs that were never
            // shown.
            FuncAtClose?.Invoke();

            if (TaskCompletionSource is TaskCompletionSource<bool> tcs)
            {
                // Cleared before SetResult, so a repeated Close skips SetResult, which throws when
                // called a second time.
                TaskCompletionSource = null;
                tcs.SetResult(result);
            }
        }


        /// <summary>
        /// Always false, so no title row is ever added.
        /// </summary>
        private bool HasTitle
        {
            get
            {
                return false;
            }
        }

        private int RowOfBottom { get => HasTitle ? 2 : 1; }

        /// <summary>
        /// A dialog without the check box cannot be suppressed by the read callback.
        /// </summary>
        private bool ShallShowAlways => !HasDontShowAgain;
    }
}
