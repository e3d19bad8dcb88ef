using System.Collections.Generic;
using RALNOFEN.Parameters;
using UnityEngine;
using UnityEngine.UI;

public class PropertyFieldRows
{
    private readonly List<KeyValuePair<PropertyField, InputField>> rows = new List<KeyValuePair<PropertyField, InputField>>();

    public PropertyFieldRows(Transform container, IPropertyGroup group)
    {
        ClearChildren(container);
        List<PropertyField> fields = PropertyGroups.GetFields(group);
        for (int i = 0; i < fields.Count; i++)
        {
            Scene.SceneBuilder.CreateText("Label" + i, container, fields[i].Title);
            InputField inputField = Scene.SceneBuilder.CreateInputField("Field" + i, container);
            inputField.text = fields[i].Text;
            rows.Add(new KeyValuePair<PropertyField, InputField>(fields[i], inputField));
        }
    }

    public void Apply()
    {
        foreach (KeyValuePair<PropertyField, InputField> row in rows)
        {
            row.Key.Text = row.Value.text;
        }
    }

    public static void ClearChildren(Transform container)
    {
        foreach (Transform child in container)
        {
            child.SetParent(null);
            Object.Destroy(child.gameObject);
        }
    }
}
