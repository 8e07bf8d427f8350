/*
 * Lets the user drag the wrapped content. While a pan runs, the content is offset by the pan total
 * from the stored start, and on completion that offset becomes the next start.
 */
using Xamarin.Forms;

namespace RallaTec.CustomControls
{
    public class PanContainer : ContentView
    {
        /// <summary>
        /// These carry the translation between gestures, so each new pan continues from where the
        /// last one ended.
        /// </summary>
        double x, y;

        public PanContainer()
        {
            var panGesture = new PanGestureRecognizer();
            panGesture.PanUpdated += OnPanUpdated;
            GestureRecognizers.Add(panGesture);
        }

        void OnPanUpdated(object sender, PanUpdatedEventArgs e)
        {
            switch (e.StatusType)
            {
                case GestureStatus.Running:
                    // Translate the wrapped user interface element.
                    Content.TranslationX = x + e.TotalX;
                    Content.TranslationY = y + e.TotalY;
                    break;

                case GestureStatus.Completed:
                    // Store the translation applied during the pan
                    x = Content.TranslationX;
                    y = Content.TranslationY;
                    break;
            }
        }
    }
}
