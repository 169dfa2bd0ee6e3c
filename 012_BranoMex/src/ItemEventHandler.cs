/// <summary>
/// Handles CodeWindowManager.ViewOpened: a code window opened a view on a file (the sender is
/// null).
/// </summary>
public delegate void ItemEventHandler(object sender, ViewEventArgs e);
