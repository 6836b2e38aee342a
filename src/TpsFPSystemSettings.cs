namespace DRAVEVIO.Robotics.Tps.Settings
{
  using System;
  using System.IO;
  using System.Linq;
  using System.Xml.Linq;

  /// <summary>
  ///   The pendant's system settings, kept in an XML file of sections that hold named properties.
  /// </summary>
  public class TpsFPSystemSettings
  {
    /// <summary>
    ///   Var.
    /// </summary>
    private string _fileName;

    /// <summary>
    ///   Var.
    /// </summary>
    private XElement _root;

    /// <summary>
    ///   Initializes a new instance of the <see cref="TpsFPSystemSettings" /> class.
    /// </summary>
    /// <param name="fileName">The settings file; empty for FPSystemSettings.xml in the current directory.</param>
    public TpsFPSystemSettings(string fileName)
    {
      this._fileName = Path.GetFullPath(String.IsNullOrEmpty(fileName) ? "FPSystemSettings.xml" : fileName);
      this._root = File.Exists(this._fileName) ? XElement.Load(this._fileName) : new XElement("FPSystemSettings");
    }

    /// <summary>
    ///   Gets a property's value.
    /// </summary>
    /// <param name="section">The section.</param>
    /// <param name="property">The property.</param>
    /// <returns>The value, or an empty string where the section or the property is missing.</returns>
    public string GetProperty(string section, string property)
    {
      XElement element = Find(this._root, "Section", section);
      element = (null == element) ? null : Find(element, "Property", property);
      return (null == element) ? string.Empty : (string)element.Attribute("value") ?? string.Empty;
    }

    /// <summary>
    ///   Sets a property's value, adding the section or the property where missing.
    /// </summary>
    /// <param name="section">The section.</param>
    /// <param name="property">The property.</param>
    /// <param name="value">The value.</param>
    public void SetProperty(string section, string property, string value)
    {
      XElement sectionElement = Find(this._root, "Section", section) ?? Add(this._root, "Section", section);
      XElement element = Find(sectionElement, "Property", property) ?? Add(sectionElement, "Property", property);
      element.SetAttributeValue("value", value);
    }

    /// <summary>
    ///   Writes all the settings to the file.
    /// </summary>
    public void StoreSettings()
    {
      this._root.Save(this._fileName);
    }

    /// <summary>
    ///   Finds a named child element.
    /// </summary>
    /// <param name="parent">The parent.</param>
    /// <param name="kind">The child's element name.</param>
    /// <param name="name">The child's name attribute.</param>
    /// <returns>The child, or null.</returns>
    private static XElement Find(XElement parent, string kind, string name)
    {
      return parent.Elements(kind).FirstOrDefault(e => (string)e.Attribute("name") == name);
    }

    /// <summary>
    ///   Adds a named child element.
    /// </summary>
    /// <param name="parent">The parent.</param>
    /// <param name="kind">The child's element name.</param>
    /// <param name="name">The child's name attribute.</param>
    /// <returns>The child.</returns>
    private static XElement Add(XElement parent, string kind, string name)
    {
      XElement child = new XElement(kind, new XAttribute("name", name));
      parent.Add(child);
      return child;
    }
  }
}
