// Stand-in for the helper library: the non-blocking modal dialog (queued, one callback per dialog).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace RALNOFEN.UI.Dialogs
{
    public class ModalDialog : MonoBehaviour
    {
        public enum Mode
        {
            OK,
            Okay = OK,
            Yes,
            BackOnly,
            OKCancel,
            OK_CANCEL = OKCancel,
            YesNo,
            NoAccept
        }

        // The aliases let every caller's switch read its own names.
        public enum Response
        {
            Pending,
            PrimaryButton,
            OK = PrimaryButton,
            Yes = PrimaryButton,
            ConfirmAccept = PrimaryButton,
            SecondaryButton,
            Cancel = SecondaryButton,
            CANCEL = SecondaryButton,
            No = SecondaryButton,
            TertiaryButton
        }

        private sealed class Request
        {
            public string Header;
            public string Body;
            public string[] Labels;
            public Action<Response> Callback;
        }

        [SerializeField] private Text titleText = null;
        [SerializeField] private Text bodyText = null;
        [SerializeField] private Button primaryButton = null;
        [SerializeField] private Button secondaryButton = null;
        [SerializeField] private Button tertiaryButton = null;

        private static ModalDialog instance;

        private readonly Queue<Request> queue = new Queue<Request>();
        private Request current;

        public void Initialize()
        {
            instance = this;
            primaryButton.onClick.AddListener(() => Answer(Response.PrimaryButton));
            secondaryButton.onClick.AddListener(() => Answer(Response.SecondaryButton));
            tertiaryButton.onClick.AddListener(() => Answer(Response.TertiaryButton));
            gameObject.SetActive(false);
        }

        public static void ShowSimpleModal(Mode mode, string header, string body, Action<Response> callback = null)
        {
            string[] labels = mode switch
            {
                Mode.OK => new[] { "OK", null },
                Mode.Yes => new[] { "Yes", null },
                Mode.BackOnly => new[] { "Back", null },
                Mode.OKCancel => new[] { "OK", "Cancel" },
                Mode.YesNo => new[] { "Yes", "No" },
                _ => new[] { "Accept", "No" }
            };
            ShowCustomSimpleModal(header, body, labels[0], labels[1], null, callback);
        }

        // Queued behind the open dialog; a null or empty label hides its button.
        public static void ShowCustomSimpleModal(string header, string body, string primaryLabel,
            string secondaryLabel, string tertiaryLabel, Action<Response> callback)
        {
            instance.queue.Enqueue(new Request { Header = header, Body = body, Labels = new[] { primaryLabel, secondaryLabel, tertiaryLabel }, Callback = callback });

            if (instance.current == null)
            {
                instance.ShowNext();
            }
        }

        private void ShowNext()
        {
            current = queue.Dequeue();
            titleText.text = current.Header;
            bodyText.text = current.Body;
            SetButton(primaryButton, current.Labels[0]);
            SetButton(secondaryButton, current.Labels[1]);
            SetButton(tertiaryButton, current.Labels[2]);
            gameObject.SetActive(true);
        }

        private static void SetButton(Button button, string label)
        {
            button.gameObject.SetActive(!string.IsNullOrEmpty(label));
            button.GetComponentInChildren<Text>().text = label;
        }

        private void Answer(Response response)
        {
            if (current == null)
            {
                return;
            }

            Action<Response> callback = current.Callback;
            current = null;
            gameObject.SetActive(false);
            callback?.Invoke(response);

            // A dialog shown by the callback is already open; otherwise the next queued one shows.
            if (current == null && queue.Count > 0)
            {
                ShowNext();
            }
        }
    }
}
