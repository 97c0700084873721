/*
 * Presents one scenario at a time from _scenarios and handles paging, variant choice and the
 * purchase flow for downloadable scenarios. Initialize, run on each enable, rebuilds the list in
 * database order, subscribes to the purchase manager's events and loads the scenario at the kept
 * index. LoadScenario is the central path: it fills the labels, the mirror materials, the lock
 * state and the purchase widgets, then sets _currentIndex from the scenario's position in
 * _scenarios, so every scenario passed in must be in that list. Paging, the quick-select list
 * (through UpdateScenarioOrder and LoadScenario) and a finished purchase all route back through
 * LoadScenario or UpdateContinueButton, sharing _scenarios, _currentIndex and _curScenario.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using FENVIBEX.Common;
using UnityEngine;

namespace FENVIBEX.MoM
{
    public class ScenarioSelectionController : MonoBehaviour
    {
        public RestorePurchaseDialog RestorePurchaseView;
        public UITweener[] Tweeners;
        public UILabel ScenarioTitle;
        public UILabel ScenarioDescription;
        public UILabel ScenarioTimeLength;
        public MeshRenderer ScenarioMirror;
        public MeshRenderer ScenarioBrokenMirror;
        public UISprite[] DifficultySprites;
        public TweenScale FrameScaleChange;
        public UILabel ExpansionIcon;
        public LabelClampHeight DescriptionClamp;
        public PageIndicator ScenarioPageIndicator;
        public GameObject InputBlocker;
        public UIPanel VariantParent;
        public FENVIBEX_UIPopupList VariantSelection;
        public UILabel SelectedVariantLabel;
        public SetupViewController ViewController;
        public Animator PurchaseAnimation;
        public UISprite LockIcon;
        public TweenAlpha PurchaseButtonTween;
        public TweenAlpha ProductRequiredTween;
        public UILabel LabelRequired_1;
        public UITexture RequiredProductImage;
        /// <summary>
        /// Texture loaded for the required-product popup; it is released when the popup closes.
        /// </summary>
        private Texture _productImage;

        [SerializeField]
        private GameObject DLCProductRequired; // The product panel
        [SerializeField]
        private GameObject DLCBanner;
        [SerializeField]
        private GameObject DLCPurchase;
        [SerializeField]
        private GameObject DLCRestorePurchases;
        [SerializeField]
        private UILabel LabelDLCPrice;

        private Scenario _curScenario;

        /// <summary>
        /// Shader property names: the art texture on the intact mirror, the main texture and fade
        /// amount on the broken mirror.
        /// </summary>
        private const string kScenarioMatProperty = "_BGArt";
        private const string kScenarioMatBrokenProperty = "_MainTex";
        private const string kScenarioMatPropertyFadeEffect = "_Fade";

        /// <summary>
        /// Null until Initialize has built the list; afterwards, the scenario at _currentIndex.
        /// </summary>
        public Scenario SelectedScenario
        {
            get
            {
                if (_scenarios == null)
                {
                    return null;
                }
                return _scenarios[_currentIndex];
            }
        }

        private int _currentIndex;
        private List<Scenario> _scenarios;

        [SerializeField]
        private UILabel LabelLanguageWarning;

        private void OnEnable()
        {
            Initialize();
        }

        private void OnDestroy()
        {
            PersistantGameObject.Instance.IAPManager.PurchaseProcessFinished -= OnPurchaseCompleted;
            PersistantGameObject.Instance.IAPManager.PurchaseProcessFinished -= RestorePurchaseView.RestoreSuccess;
            PersistantGameObject.Instance.IAPManager.PurchaseProcessFailed -= RestorePurchaseView.RestoreFailed;
        }

        #region Public Methods

        /// <summary>
        /// The remove-then-add pairs keep a single subscription each, however many times OnEnable
        /// runs. The index is clamped into the fresh list's range, so a position kept from an
        /// earlier enable survives a shorter list. The list must not be empty, because it is
        /// indexed right after. The database order replaces any order set earlier through
        /// UpdateScenarioOrder.
        /// </summary>
        public void Initialize()
        {
            _scenarios = new List<Scenario>(MoMDBManager.DB.GetAvailableScenarios(false));
            PersistantGameObject.Instance.IAPManager.PurchaseProcessFinished -= OnPurchaseCompleted;
            PersistantGameObject.Instance.IAPManager.PurchaseProcessFinished += OnPurchaseCompleted;
            PersistantGameObject.Instance.IAPManager.PurchaseProcessFailed -= RestorePurchaseView.RestoreFailed;
            PersistantGameObject.Instance.IAPManager.PurchaseProcessFailed += RestorePurchaseView.RestoreFailed;
            PersistantGameObject.Instance.IAPManager.PurchaseProcessFinished -= RestorePurchaseView.RestoreSuccess;
            PersistantGameObject.Instance.IAPManager.PurchaseProcessFinished += RestorePurchaseView.RestoreSuccess;
            // The broken mirror's material is shared, so this fade value applies to every renderer
            // using that material.
            ScenarioBrokenMirror.sharedMaterial.SetFloat(kScenarioMatPropertyFadeEffect, .25f);
            ScenarioPageIndicator.Initialize(_scenarios.Count);
            _currentIndex = Mathf.Clamp(_currentIndex, 0, _scenarios.Count - 1);
            LoadScenario(_scenarios[_currentIndex]);
        }

        /// <summary>
        /// A null order keeps the current list. The current scenario must be present in the new
        /// order: it is looked up there and reloaded, and LoadScenario then moves _currentIndex to
        /// its new slot. Example: the scenario at index 0 sorting to index 4 leaves _currentIndex
        /// at 4.
        /// </summary>
        public void UpdateScenarioOrder(List<Scenario> newOrder)
        {
            if (newOrder != null)
            {
                _scenarios = newOrder;
            }
            ScenarioPageIndicator.UpdatePageHighlight(_currentIndex);
            LoadScenario(_scenarios[_scenarios.IndexOf(_curScenario)]);
            AudioController.PlaySound(SoundID.UI_Button2);
        }

        /// <summary>
        /// Sets _curScenario before anything else, so UpdateScenarioOrder can find it later.
        /// </summary>
        public void LoadScenario(Scenario scenario)
        {
            UILocalize localize;

            _curScenario = scenario;

            // Reset the scaling of the title frame to inactive
            FENVIBEXTools.ResetPlayForward(FrameScaleChange);

            // Setting the key on a UILocalize component lets the label follow later language
            // changes; without one, the text is set once from the current language.
            localize = ScenarioTitle.GetComponent<UILocalize>();
            if (localize != null)
            {
                localize.key = scenario.Name.Key;
                localize.OnLocalize();
            }
            else
            {
                ScenarioTitle.text = Localization.Get(scenario.Name.Key);
            }

            localize = ScenarioDescription.GetComponent<UILocalize>();
            if (localize != null)
            {
                localize.key = scenario.Description.Key;
                localize.OnLocalize();
            }
            else
            {
                ScenarioDescription.text = Localization.Get(scenario.Description.Key);
            }

            ScenarioTimeLength.text = Localization.Format("SETUP_TIME_ESTIMATE", scenario.MinDuration, scenario.MaxDuration);

            // Shows pips by alpha, not by deactivating them. Example: level 2 gives alpha 1 to
            // pips 0–1 and alpha 0 to pips 2–4.
            for (int i = 0; i < 5; i++)
            {
                if (scenario.DifficultyLevel > i)
                {
                    DifficultySprites[i].alpha = 1.0f;
                }
                else
                {
                    DifficultySprites[i].alpha = 0.0f;
                }
            }

            ExpansionIcon.text = Localization.Get(scenario.IconKey.Key);

            if (LabelLanguageWarning != null)
            {
                // Compares against the saved language preference and shows the warning when the
                // scenario lacks text in that language.
                string lastLanguage = FENVIBEXPlayerPrefs.GetString("PREF_LANGUAGE", null);
                bool hasLanguage = scenario.IsLanguageTextSupported(lastLanguage);

                LabelLanguageWarning.gameObject.SetActive(!hasLanguage);
            }

            bool isIAP = scenario.IsIAP;
            string sku = scenario.GetSKU();
            // Anything that is not purchasable counts as purchased, so only unowned downloadable
            // scenarios appear locked.
            bool hasPurchased = !isIAP || PersistantGameObject.Instance.IAPManager.HasPurchased(scenario);
            ScenarioMirror.sharedMaterial.SetTexture(kScenarioMatProperty, scenario.Image.Asset);
            ScenarioBrokenMirror.sharedMaterial.SetTexture(kScenarioMatBrokenProperty, scenario.Image.Asset);
            bool noVariant = false;

            if (!scenario.IsAvailable())
            {
                noVariant = true;
            }

            ScenarioBrokenMirror.gameObject.SetActive((isIAP && !hasPurchased) || noVariant);
            // The intact mirror is shown only when the broken one is not active in the hierarchy.
            ScenarioMirror.gameObject.SetActive(!ScenarioBrokenMirror.gameObject.activeInHierarchy);
            LockIcon.gameObject.SetActive((isIAP && !hasPurchased) || noVariant);

            // noVariant is passed as the productRequired flag, so an unavailable scenario shows
            // the required-product button.
            UpdateContinueButton(sku, hasPurchased, noVariant);

            if (DLCBanner != null)
            {
                DLCBanner.SetActive(isIAP);
            }

            if (DLCRestorePurchases != null)
            {
                DLCRestorePurchases.SetActive(PersistantGameObject.Instance.IAPManager.CanRestorePurchases());
            }

            // Recomputed from the scenario's position, so loading from the quick-select list keeps
            // paging in step.
            _currentIndex = _scenarios.IndexOf(scenario);

            ScenarioPageIndicator.UpdatePageHighlight(_currentIndex);
            DescriptionClamp.ResizeHeight();
            VariantParent.gameObject.SetActive(false);
        }

        public void OnPopupVariantChanged()
        {
            ViewController.SelectedVariant = (ScenarioVariant) VariantSelection.data;
            // Shows the selected item's ToString text, or an empty label when no data is selected.
            SelectedVariantLabel.text = VariantSelection.data?.ToString() ?? "";
        }

        public void PopulateVariants(Scenario scenario)
        {
            if (scenario == null)
            {
                DebugBehaviour.LogError("Null scenario selected");
            }
            var variantList = new List<object>();
            var variantNames = new List<string>();
            // A placeholder entry always comes first in the popup, ahead of the scenario's own
            // variants.
            var randomVariant = new ScenarioVariant { name = "Random Variant" };
            variantList.Add(randomVariant);
            variantNames.Add(randomVariant.name);
            foreach (var variant in scenario.Variants)
            {
                // Keeps only variants whose required additional products are all owned. itemData
                // and items are filled in step, so item i matches data i.
                if (variant != null && UserCollectionManager.IsAllOwned(variant.RequiredAdditionalProducts, true))
                {
                    variantList.Add(variant);
                    variantNames.Add(variant.name);
                }
            }
            VariantSelection.itemData = variantList;
            VariantSelection.items = variantNames;
        }

        public IEnumerator CoroutineShow()
        {
            gameObject.SetActive(true);
            // Reverse play of the tweeners brings the page in; CoroutineHide plays them forward to
            // send it out.
            foreach (UITweener anim in Tweeners)
            {
                anim.PlayReverse();
            }

            yield return new WaitForSeconds(.3f);

            AudioController.PlaySound(SoundID.UI_UISlideIn);

            // The whole show sequence lasts 0.8 s: 0.3 s before the slide sound, then 0.5 s more.
            yield return new WaitForSeconds(.5f);
        }
        #endregion

        #region UI Page methods

        public void PageNext()
        {
            AudioController.PlaySound(SoundID.UI_Button1);
            // The art of the scenario being left is unloaded before the index moves, so only the
            // shown scenario's image stays in use.
            _scenarios[_currentIndex].Image.Unload();
            _currentIndex++;
            // Wraps around. Example: with 6 scenarios, Next from index 5 goes to 0.
            if (_currentIndex >= _scenarios.Count)
            {
                _currentIndex = 0;
            }

            LoadScenario(_scenarios[_currentIndex]);
        }

        public void PagePrev()
        {
            AudioController.PlaySound(SoundID.UI_Button1);
            _scenarios[_currentIndex].Image.Unload();
            _currentIndex--;
            // Wraps the other way: Prev from index 0 goes to Count - 1.
            if (_currentIndex < 0)
            {
                _currentIndex = _scenarios.Count - 1;
            }

            LoadScenario(_scenarios[_currentIndex]);
        }

        public IEnumerator CoroutineHide()
        {
            foreach (UITweener anim in Tweeners)
            {
                anim.PlayForward();
            }

            AudioController.PlaySound(SoundID.UI_UISlideOut);

            // Waits for the out-tweens before unloading the current image and deactivating the
            // page.
            yield return new WaitForSeconds(1f);
            _scenarios[_currentIndex].Image.Unload();
            gameObject.SetActive(false);
        }

        #endregion

        #region IAP

        public void OnPurchaseButtonClicked()
        {
            if (SelectedScenario != null)
            {
                AudioController.PlaySound(SoundID.UI_Button2);

                // An unavailable scenario opens the required-product popup instead of buying. The
                // product named is the first required product of the first variant.
                if (!SelectedScenario.IsAvailable())
                {
                    ProductModel prod = SelectedScenario.Variants[0].RequiredAdditionalProducts[0];

                    if (prod != null)
                    {
                        string reqLocalised = Localization.Get(prod._productName.Key);

                        // For these product codes the popup names a second product fetched by code
                        // and shows that product's image; any other code names and shows only the
                        // required product.
                        if (prod.ProductCode == "MAD01")
                        {
                            var requiredForProduct = MoMDBManager.DB.GetProductByCode("MAD21");
                            string reqMetaLocalised = Localization.Get(requiredForProduct._productName.Key);
                            LabelRequired_1.text = Localization.Format("UI_PROD_REQ_2", reqLocalised, reqMetaLocalised);
                            _productImage = Resources.Load<Texture>(requiredForProduct.ImagePath);
                        }
                        else if (prod.ProductCode == "MAD06" || prod.ProductCode == "MAD09")
                        {
                            var requiredForProduct = MoMDBManager.DB.GetProductByCode("MAD22");
                            string reqMetaLocalised = Localization.Get(requiredForProduct._productName.Key);
                            LabelRequired_1.text = Localization.Format("UI_PROD_REQ_2", reqLocalised, reqMetaLocalised);
                            _productImage = Resources.Load<Texture>(requiredForProduct.ImagePath);
                        }
                        else
                        {
                            LabelRequired_1.text = Localization.Format("UI_PROD_REQ_1", reqLocalised);
                            _productImage = Resources.Load<Texture>(prod.ImagePath);
                        }

                        ProductRequiredTween.gameObject.SetActive(true);
                        RequiredProductImage.mainTexture = _productImage;
                        StartCoroutine(CoroutineOpenPopup());
                    }
                }
                else
                {
                    // Available scenarios go straight to the purchase manager; the result arrives
                    // later through OnPurchaseCompleted.
                    PersistantGameObject.Instance.IAPManager.PurchaseProduct(SelectedScenario);
                }
            }
            else
            {
                DebugBehaviour.LogError("Selected scenario is null");
            }
        }

        /// <summary>
        /// Input is blocked only while the popup tweens open.
        /// </summary>
        private IEnumerator CoroutineOpenPopup()
        {
            InputBlocker.SetActive(true);

            yield return StartCoroutine(FENVIBEXTools.CoroutinePlayForward(ProductRequiredTween));

            InputBlocker.SetActive(false);
        }

        public void CloseRequiredProductPopup()
        {
            // Input is blocked at once, so clicks during the one-second close are ignored; the
            // image is released only after the popup is hidden.
            InputBlocker.SetActive(true);
            StartCoroutine(CoroutineClosePopup());
        }

        private IEnumerator CoroutineClosePopup()
        {
            AudioController.PlaySound(SoundID.UI_Button2);
            ProductRequiredTween.PlayReverse();

            yield return new WaitForSeconds(1.0f);

            ProductRequiredTween.gameObject.SetActive(false);
            InputBlocker.SetActive(false);

            if (_productImage != null)
            {
                Resources.UnloadAsset(_productImage);
            }
        }

        public void OnRestorePurchasesButtonClicked()
        {
            PersistantGameObject.Instance.IAPManager.RestorePurchases();
            RestorePurchaseView.Show();
        }

        /// <summary>
        /// Finished purchases for other products are ignored; only the shown scenario's product
        /// starts the reveal.
        /// </summary>
        private void OnPurchaseCompleted(string sku)
        {
            if (SelectedScenario != null && SelectedScenario.GetSKU() == sku)
            {
                StartCoroutine(CoroutineDisplayPurchase(sku));
            }
        }

        /// <summary>
        /// Reveals the intact mirror and plays the purchase animation, with input blocked for 10.7
        /// s in total (9 s, then 1.7 s). The final call marks the product as purchased, which hides
        /// the price.
        /// </summary>
        private IEnumerator CoroutineDisplayPurchase(string sku)
        {
            ScenarioMirror.gameObject.SetActive(true);

            AudioController.PlaySound(SoundID.UI_PurchaseDLC);

            InputBlocker.SetActive(true);
            PurchaseAnimation.enabled = true;

            yield return new WaitForSeconds(9f);

            FENVIBEXTools.ResetPlayForward(PurchaseButtonTween);

            yield return new WaitForSeconds(1.7f);

            PurchaseAnimation.enabled = false;
            UpdateContinueButton(sku, true, false);
            InputBlocker.SetActive(false);
        }

        /// <summary>
        /// Does nothing unless both the purchase object and the price label are set. Every purchase
        /// widget is hidden first, then two independent checks can turn them back on. Example: an
        /// owned or non-purchasable available scenario shows none; an unowned one with a SKU shows
        /// the button and its price; an unavailable one also shows the required-product panel.
        /// </summary>
        private void UpdateContinueButton(string sku, bool isPurchased, bool productRequired)
        {
            if (DLCPurchase != null && LabelDLCPrice != null)
            {
                DLCPurchase.SetActive(false);
                LabelDLCPrice.gameObject.SetActive(false);
                DLCProductRequired.SetActive(false);

                if (productRequired)
                {
                    DLCPurchase.SetActive(true);
                    DLCProductRequired.SetActive(true);
                    // Setting the tween value to 1 makes the purchase button fully visible without
                    // playing the tween.
                    PurchaseButtonTween.value = 1.0f;
                }

                if (!string.IsNullOrEmpty(sku) && !isPurchased)
                {
                    DLCPurchase.SetActive(true);
                    LabelDLCPrice.gameObject.SetActive(true);
                    PurchaseButtonTween.value = 1.0f;
                    // The price text comes from the purchase manager for this SKU.
                    LabelDLCPrice.text = PersistantGameObject.Instance.IAPManager.GetPriceString(sku);
                }
            }
        }



        #endregion
    }
}
