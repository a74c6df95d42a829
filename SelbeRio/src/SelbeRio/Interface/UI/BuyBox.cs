/*
 * Runs the activation flow for a purchase prompt. Start wires the buttons, and Activate swaps the
 * question panel for the code panel. Sending first asks the ID provider for a fingerprint, and
 * only its callback builds the form and posts it. The post runs on a worker task while a coroutine
 * polls it each frame, then writes either the server's reply or a localized error into answerText.
 */
using System.Collections;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Common;
using SelbeRio.Data;
using SelbeRio.Interface.DRM.Code.IDProviders;
using UnityEngine;
using UnityEngine.UI;

namespace SelbeRio.Interface.UI
{
    /// <summary>
    /// Purchase prompt: the question panel leads to the code panel, where the typed code is sent
    /// with the fingerprint to the activation server and its answer is shown.
    /// </summary>
    public class BuyBox : InterfaceCanvasElement
    {
        public GameObject codePanel;
        public GameObject questionPanel;
        public InputField codeField;
        public Text answerText;
        public Button enterCodeButton;
        public Button sendCodeButton;
        public Button closeButton;

        private IDProviderBase provider;

        protected virtual void Awake()
        {
        }

        public virtual void Start()
        {
            // Unassigned buttons are skipped, so a prefab may leave out any of them.
            if (enterCodeButton != null) enterCodeButton.onClick.AddListener(Activate);
            if (sendCodeButton != null) sendCodeButton.onClick.AddListener(ActivateProduct);
            if (closeButton != null) closeButton.onClick.AddListener(Close);
        }

        public virtual void Activate()
        {
            gameObject.SetActive(true);
            questionPanel.SetActive(false);
            codePanel.SetActive(true);
            answerText.text = "";
        }

        protected virtual void ActivateProduct()
        {
            provider = IDProviderFactory.Provider;
            // Removing before adding keeps a single handler however often the button is pressed.
            provider.listeners -= OnIDReceived;
            provider.listeners += OnIDReceived;
            provider.RequestID();
        }

        private void OnIDReceived(string id)
        {
            // The handler is detached on the first answer, so one press sends one request.
            provider.listeners -= OnIDReceived;
            var form = new Dictionary<string, string>
            {
                { "product", ProductConfig.getInstance().PRODUCT_ID },
                { "code", codeField.text },
                { "fingerprint", id },
                { "type", provider.GetIDType().Name },
            };
            StartCoroutine(SendCode(ProductConfig.getInstance().ACTIVATION_SERVER, form));
        }

        private IEnumerator SendCode(string url, Dictionary<string, string> form)
        {
            Task<string> request = Task.Run(() =>
            {
                using (var client = new HttpClient())
                using (var response = client.PostAsync(url, new FormUrlEncodedContent(form)).Result)
                {
                    return response.Content.ReadAsStringAsync().Result;
                }
            });
            // Polling keeps the main thread free while the request runs.
            while (!request.IsCompleted)
            {
                yield return null;
            }
            // Any exception during the request gives the ACTIVATION_SERVER_ERROR text; otherwise
            // the response body is shown as returned, whatever its status code.
            answerText.text = request.IsFaulted
                ? LanguageProvider.currentLanguage.getText("ACTIVATION_SERVER_ERROR")
                : request.Result;
        }
    }
}
