/*
 * Delegate type for events that carry an ActionBarDrawerEventArgs from a sender.
 */
namespace NavDrawer.Helpers
{
	public delegate void ActionBarDrawerChangedEventHandler (object s, ActionBarDrawerEventArgs e);
}
