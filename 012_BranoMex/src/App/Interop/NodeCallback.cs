namespace App.Interop {
  /// <summary>
  /// Handles Colorizer.ColorizeRequested: a handler may fill the line's attributes before the
  /// colorizer writes the tokenizer's own over them.
  /// </summary>
  public delegate void NodeCallback(ColorizeLineRequest request);
}
