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

        /// <summary>
        /// Answers are named by button; the aliases let every caller's switch read its own names.
        /// </summary>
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

        private class Request
        {
            public string header;
            public string body;
            public string[] labels;
            public Action<Response> callback;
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
            switch (mode)
            {
                case Mode.OK: ShowCustomSimpleModal(header, body, "OK", null, null, callback); break;
                case Mode.Yes: ShowCustomSimpleModal(header, body, "Yes", null, null, callback); break;
                case Mode.BackOnly: ShowCustomSimpleModal(header, body, "Back", null, null, callback); break;
                case Mode.OKCancel: ShowCustomSimpleModal(header, body, "OK", "Cancel", null, callback); break;
                case Mode.YesNo: ShowCustomSimpleModal(header, body, "Yes", "No", null, callback); break;
                case Mode.NoAccept: ShowCustomSimpleModal(header, body, "Accept", "No", null, callback); break;
            }
        }

        /// <summary>
        /// Shows the dialog, or queues it behind the open one. A null or empty label hides its button.
        /// </summary>
        public static void ShowCustomSimpleModal(string header, string body, string primaryLabel,
            string secondaryLabel, string tertiaryLabel, Action<Response> callback)
        {
            instance.queue.Enqueue(new Request
            {
                header = header,
                body = body,
                labels = new[] { primaryLabel, secondaryLabel, tertiaryLabel },
                callback = callback
            });

            if (instance.current == null)
            {
                instance.ShowNext();
            }
        }

        private void ShowNext()
        {
            current = queue.Dequeue();
            titleText.text = current.header;
            bodyText.text = current.body;
            SetButton(primaryButton, current.labels[0]);
            SetButton(secondaryButton, current.labels[1]);
            SetButton(tertiaryButton, current.labels[2]);
            gameObject.SetActive(true);
        }

        private static void SetButton(Button button, string label)
        {
            bool shown = !string.IsNullOrEmpty(label);
            button.gameObject.SetActive(shown);
            if (shown)
            {
                button.GetComponentInChildren<Text>().text = label;
            }
        }

        private void Answer(Response response)
        {
            if (current == null)
            {
                return;
            }

            Action<Response> callback = current.callback;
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
