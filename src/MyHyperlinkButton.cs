/*
 * Exposes the protected OnClick so code can trigger the button's navigation without a user click.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace DragDropDemo
{
    public class MyHyperlinkButton : HyperlinkButton
    {
        public void ClickMe()
        {
            OnClick();
        }
    }
}
