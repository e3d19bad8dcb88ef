// Stand-in for the helper library's sign-in: asks for a name and hands over <server folder>/study.json.
using System;
using System.IO;
using LightJson;
using RALNOFEN.MonoUtility;
using RALNOFEN.Web;
using UnityEngine;
using UnityEngine.UI;

namespace RALNOFEN.UI.CI.Dialogs
{
    public static class CreateUserMenu
    {
        // A "CreateUserDialog" beside the status panel; Create with a name calls addUser(name, study data).
        public static void OnlineOnly(StatusPanel panel, string gameName, Func<string, JsonObject, bool> addUser)
        {
            string path = ServerFolder.File("study.json");
            if (!File.Exists(path))
            {
                panel.gameObject.SetActive(true);
                panel.Title = "Sign-in Error";
                panel.Status = $"No study data found at {path}";
                return;
            }

            JsonObject studyData = JsonValue.Parse(File.ReadAllText(path)).AsJsonObject;

            GameObject dialog = CreateObject("CreateUserDialog", panel.transform.parent);
            CreateObject("Title", dialog.transform).AddComponent<Text>().text = $"New {gameName} User";
            InputField nameInput = CreateObject("NameInput", dialog.transform).AddComponent<InputField>();
            nameInput.textComponent = CreateObject("Text", nameInput.transform).AddComponent<Text>();
            Button createButton = CreateButton("CreateButton", dialog.transform, "Create");
            Button cancelButton = CreateButton("CancelButton", dialog.transform, "Cancel");

            cancelButton.onClick.AddListener(() => UnityEngine.Object.Destroy(dialog));
            createButton.onClick.AddListener(() =>
            {
                string userName = nameInput.text.Trim();
                if (userName.Length == 0)
                {
                    return;
                }

                UnityEngine.Object.Destroy(dialog);
                addUser(userName, studyData);
            });
        }

        private static GameObject CreateObject(string name, Transform parent)
        {
            GameObject gameObject = new GameObject(name);
            gameObject.transform.SetParent(parent, false);
            return gameObject;
        }

        private static Button CreateButton(string name, Transform parent, string label)
        {
            Button button = CreateObject(name, parent).AddComponent<Button>();
            button.gameObject.AddComponent<Image>();
            CreateObject("Text", button.transform).AddComponent<Text>().text = label;
            return button;
        }
    }
}
