/*
 * Builds editing rows for a property group inside a container, and rebuilds them after each button
 * change. Build walks PropertyGroups.GetRows, adding a label and a text field or choice buttons
 * for each field, and type buttons for each choice. Button clicks and Apply both copy typed text
 * into the fields first, so nothing typed is lost when the rows are rebuilt.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using RALNOFEN.Parameters;
using UnityEngine;
using UnityEngine.UI;

// Edits a copy of the group: a value is a text field, an enum or a selection a row of buttons (the
// current one highlighted), a list its "Add" and "Remove" buttons. Apply puts the copy in the group.
public class PropertyFieldRows
{
    /// <summary>
    /// Pairs each free-text field with its input so that ApplyValues can copy the text back. Fields
    /// with choices are set by buttons and are not listed here.
    /// </summary>
    private readonly List<KeyValuePair<PropertyField, InputField>> rows = new List<KeyValuePair<PropertyField, InputField>>();
    private readonly Transform container;
    private readonly IPropertyGroup original;
    private readonly IPropertyGroup group;

    public PropertyFieldRows(Transform container, IPropertyGroup group)
    {
        this.container = container;
        original = group;
        this.group = PropertyGroups.Clone(group);
        Build();
    }

    private void Build()
    {
        // Clearing both the container and rows keeps them in step, since every rebuild creates new
        // input fields.
        ClearChildren(container);
        rows.Clear();
        int i = 0;
        foreach (object row in PropertyGroups.GetRows(group))
        {
            if (row is PropertyField field)
            {
                // i counts every PropertyField row, choice rows included, so the Field names can
                // skip a number.
                Scene.SceneBuilder.CreateText("Label" + i, container, field.Title);
                if (field.Choices != null)
                {
                    foreach (ValueNamePair choice in field.Choices)
                    {
                        AddButton(field.Title, choice.Name, field.Text == choice.Name, () => field.Text = choice.Name);
                    }
                }
                else
                {
                    InputField inputField = Scene.SceneBuilder.CreateInputField("Field" + i, container);
                    inputField.text = field.Text;
                    rows.Add(new KeyValuePair<PropertyField, InputField>(field, inputField));
                }
                i++;
            }
            else if (row is PropertyChoice choice)
            {
                foreach (Type type in choice.Types)
                {
                    string title = PropertyGroups.GetTitle(type);
                    AddButton(choice.Title, choice.IsList ? "Add " + title : title, choice.Value?.GetType() == type, () => choice.Choose(type));
                }
                if (choice.IsList)
                {
                    IList items = (IList)choice.Value;
                    for (int k = 0; k < items.Count; k++)
                    {
                        // A copy per pass is needed because every closure would otherwise share k
                        // and remove at items.Count, the value k holds after the loop. The labels
                        // count from 1, so the first item reads "Remove 1".
                        int index = k;
                        AddButton(choice.Title, $"Remove {k + 1}: {PropertyGroups.GetTitle(items[k].GetType())}", false, () => items.RemoveAt(index));
                    }
                }
            }
        }
    }

    // Named "<row>: <label>"; a click keeps the typed values, makes the change and rebuilds the rows.
    private void AddButton(string row, string label, bool current, Action change)
    {
        Button button = Scene.SceneBuilder.CreateButton(row + ": " + label, container, label);
        button.GetComponent<Image>().color = current ? ListViewButtonControl.HighlightColor : Color.white;
        button.onClick.AddListener(() =>
        {
            ApplyValues();
            change();
            Build();
        });
    }

    private void ApplyValues()
    {
        foreach (KeyValuePair<PropertyField, InputField> row in rows)
        {
            row.Key.Text = row.Value.text;
        }
    }

    public void Apply()
    {
        ApplyValues();
        // The original is changed only here, by assigning a Clone of the working group to it.
        PropertyGroups.Assign(original, PropertyGroups.Clone(group));
    }

    public static void ClearChildren(Transform container)
    {
        foreach (Transform child in container)
        {
            // Destroy takes effect at the end of the frame; detaching first takes the child out of
            // the container right away.
            child.SetParent(null);
            UnityEngine.Object.Destroy(child.gameObject);
        }
    }
}
