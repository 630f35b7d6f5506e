// Replacement of SRDebugger's SROptionsPropertyChanged delegate (global namespace, used by the game's SROptions.PropertyChanged event).
public delegate void SROptionsPropertyChanged(object sender, string propertyName);
