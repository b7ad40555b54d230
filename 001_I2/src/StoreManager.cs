/*
 * Sets up in-app purchases through Unity Purchasing and keeps the list of bought product ids,
 * saved to a binary file under the persistent data path. Start registers three non-consumable
 * products, loads the saved list, then initialises purchasing. Initialising calls OnInitialized
 * with the controller that OnPurchaseClicked later needs. Each completed purchase adds its id to
 * the list and rewrites the file. A matching application identifier always counts the first
 * product as bought.
 */
using System.Collections.Generic;
using System.IO;

using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine;
using UnityEngine.Purchasing;

public class StoreManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Set in Start and kept across scene loads; other scripts reach the store through it.
    /// </summary>
    public static StoreManager singleton;
    [HideInInspector]
    public List<string> IAP_Bought = new List<string>();

    public IStoreController controller;
    private IExtensionProvider extensions;

    [HideInInspector]
    public bool justBought;

    public void Start() {
        singleton = this;

        IAP_Bought.Clear();


        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Each product has one internal id and a per-store id. The first maps to Google Play and
        // the Mac App Store, the other two to Google Play and the Apple App Store.
        builder.AddProduct("bzh4po_99appl==", ProductType.NonConsumable, new IDs() { { "full_game", GooglePlay.Name }, { "full_game", MacAppStore.Name } });
        builder.AddProduct("xgt78gh_57obl==", ProductType.NonConsumable, new IDs() { { "necron", GooglePlay.Name }, { "necron", AppleAppStore.Name } });
        builder.AddProduct("cpm12fd_45ds==", ProductType.NonConsumable, new IDs() { { "chaos", GooglePlay.Name }, { "chaos", AppleAppStore.Name } });



        if (Application.identifier == "com.oblevia.leviathan") {
            IAP_Bought.Add("bzh4po_99appl==");
        }

        // Loading replaces the list when the file exists, which is why LoadFromFile adds the
        // identifier-based product again.
        LoadFromFile();
        UnityPurchasing.Initialize(this, builder);
        DontDestroyOnLoad(transform.gameObject);

    }


    public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
        this.controller = controller;
        this.extensions = extensions;
    }


    void LoadFromFile() {
        if (File.Exists(Application.persistentDataPath + "/pod.dat")) {
            BinaryFormatter bf = new BinaryFormatter();
            bf.Binder = new PurchaseListBinder();
            FileStream file = File.Open(Application.persistentDataPath + "/pod.dat", FileMode.Open);
            IAP_Bought = (List<string>)bf.Deserialize(file);
            file.Close();
        }

        if (Application.identifier == "com.oblevia.leviathan") {
            if (!IAP_Bought.Contains("bzh4po_99appl==")) {
                IAP_Bought.Add("bzh4po_99appl==");
            }
        }
    }
    void SaveToFile() {
        BinaryFormatter bf = new BinaryFormatter();
        FileStream file = File.Open(Application.persistentDataPath + "/pod.dat", FileMode.OpenOrCreate);
        bf.Serialize(file, IAP_Bought);
        file.Close();
    }

    public void OnInitializeFailed(InitializationFailureReason error) {
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
        // Duplicate ids are skipped, so restoring an owned product leaves the list unchanged.
        // Complete tells Unity Purchasing the purchase is finished.
        if (!IAP_Bought.Contains(e.purchasedProduct.definition.id)) {
            IAP_Bought.Add(e.purchasedProduct.definition.id);
        }
        justBought = true;

        SaveToFile();

        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product i, PurchaseFailureReason p) {
    }

    public void OnPurchaseClicked(string productId) {
        // Needs OnInitialized to have run first; before that, controller is null.
        controller.InitiatePurchase(productId);
    }
    public void restorePurchasesIOS() {

        extensions.GetExtension<IAppleExtensions>().RestoreTransactions((bool result) => {
        });
    }

    // only lets the saved purchase list be read back from the file
    sealed class PurchaseListBinder : SerializationBinder {
        public override Type BindToType(string assemblyName, string typeName) {
            Type requested = Type.GetType(typeName + ", " + assemblyName);
            if (requested == typeof(List<string>) || requested == typeof(string) || requested == typeof(string[])) {
                return requested;
            }
            throw new SerializationException("Unexpected type in purchase file: " + typeName);
        }
    }
}
