/*
 * Handler signature receiving a sender and TimeSelectedChangedRoutedEventArgs.
 */
namespace ValvoTec.View.Controls
{
    public delegate void TimeSelectedChangedEventHandler(object sender, TimeSelectedChangedRoutedEventArgs e);
}
