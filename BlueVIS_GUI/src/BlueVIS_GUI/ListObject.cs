namespace BlueVIS_GUI
{
  /// <summary>
  /// Klasse für Objekte, die in einer ListView angezeigt werden sollen.
  /// </summary>
     public class ListObject
  {
    public int id { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }

    /// <summary>
    /// The parameters share the property names, so this. is needed to reach the properties.
    /// </summary>
    public ListObject(int id, string Name, string Description)
    {
      this.id = id;
      this.Name = Name;
      this.Description = Description;
    }

  }
}
