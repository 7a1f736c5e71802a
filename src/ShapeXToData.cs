/*
 * Reads shape entries from XML into Shapedata objects and also keeps a call counter and a
 * caller-supplied ID list. The constructor asks the base class to load the "shape" XML, and each
 * node handed to the DataToMyClass override becomes one Shapedata appended to List.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityFramework;
using System.Xml;

public class Shapedata
{
    int _id = 0;
    string _shape = string.Empty;
    string _path = string.Empty;
 
    public Shapedata(XmlNode vXml = null)
    {
        if (vXml == null)
            return;

        if (vXml.SelectSingleNode("shape") != null)
            _shape = vXml.SelectSingleNode("shape").InnerText;
        if (vXml.SelectSingleNode("path") != null)
            _path = vXml.SelectSingleNode("path").InnerText;
        // A missing or unparsable id leaves _id at 0, since TryParse writes 0 on failure.
        if (vXml.SelectSingleNode("id") != null)
            int.TryParse(vXml.SelectSingleNode("id").InnerText, out _id);
    }

    public string Shape
    {
        get { return _shape; }
    }

    public int Id
    {
        get { return _id; }
    }

    public string Path
    {
        get { return _path; }
    }
}

public class ShapeXToData : DataBasicXml
{
    private List<Shapedata> _list;
    
    private static int _CNT=3;

    private int count;

    private List<int> _LastID;

    public ShapeXToData()
    {
        _list = new List<Shapedata>();
        base.GetXmlFromPath("shape");
    }

    public List<Shapedata> List
    {
        get { return _list; }
    }

    protected override void DataToMyClass(XmlNode childxml)
    {
        base.DataToMyClass(childxml);
        Shapedata st = new Shapedata(childxml);
        _list.Add(st);
    }

    public void ResetCount()
    {
        count = 0;
    }

    public bool IsOverCount()
    {
        // Counting before the check means that, with _CNT at 3, calls one and two return false and
        // the third onward return true until ResetCount.
        count++;
        if (count < _CNT)
        {
            return false;
        }
        return true;
    }

    public void SetLastID(List<int> LastID)
    {
        // Keeps the caller's list reference, so later changes to that list show through LastID.
        _LastID=LastID;
    }

    public List<int> LastID
    {
        get { return _LastID; }
    }
}
