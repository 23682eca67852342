// Stand-ins for the outside services the game talks to: Unity Analytics (UnityEngine.Analytics), Unity Ads
// (UnityEngine.Advertisements), Unity IAP and its store (UnityEngine.Purchasing), the social API with Google
// Play Games sign-in (UnityEngine.SocialPlatforms, GooglePlayGames) and AdMob (GoogleMobileAds.Api). There is
// no network: they answer a moment later, as their services would. Ads fill and sign-in succeeds unless a
// test switches them off; the store answers every purchase unpaid unless a test's own call sets answerPaid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using GoogleMobileAds.Api;
using GooglePlayGames;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.Purchasing;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
	static class Services
	{
		internal static void Reset()
		{
			Advertisement.fill = RewardBasedVideoAd.fill = PlayGamesPlatform.signInWorks = true;
			RewardBasedVideoAd.instance = null;
			PlayGamesPlatform.activated = UnityPurchasing.answerPaid = false;
			Social.user = new Social.LocalUser();
		}
	}

	public static class Social
	{
		internal class LocalUser : ILocalUser
		{
			internal bool authenticated;

			// Without an active Play Games platform there is nobody to sign in with.
			public void Authenticate(Action<bool> callback) =>
				Engine.Later(0.5f, () => callback(authenticated = PlayGamesPlatform.activated && PlayGamesPlatform.signInWorks));
		}

		internal static LocalUser user = new LocalUser();
		public static ILocalUser localUser => user;

		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) => callback(user.authenticated);
		public static void ReportScore(long score, string board, Action<bool> callback) => callback(user.authenticated);
		/// <summary>
		/// In this stub the call only writes to the log, while the social API opens the platform's
		/// leaderboard screen.
		/// </summary>
		public static void ShowLeaderboardUI() => Debug.Log("Leaderboard shown");
	}
}

namespace UnityEngine.SocialPlatforms
{
	public interface ILocalUser
	{
		void Authenticate(Action<bool> callback);
	}
}

namespace UnityEngine.SocialPlatforms.GameCenter { }
namespace UnityEngine.SceneManagement { }

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		public static bool signInWorks = true;
		internal static bool activated;
		public static void Activate() => activated = true;
	}
}

namespace GooglePlayGames.BasicApi { }

namespace UnityEngine.Analytics
{
	public static class Analytics
	{
		public static void CustomEvent(string eventName, IDictionary<string, object> eventData) =>
			Debug.Log("Analytics " + eventName + " " + string.Join(", ", eventData.Select(e => e.Key + "=" + e.Value)));
	}
}

namespace UnityEngine.Advertisements
{
	public enum ShowResult { Failed, Skipped, Finished }

	public class ShowOptions
	{
		public Action<ShowResult> resultCallback;
	}

	public static class Advertisement
	{
		public static bool fill = true;
		/// <summary>
		/// The placement id is ignored here, so every placement is ready or none is, whereas Unity
		/// Ads reports readiness for each placement.
		/// </summary>
		public static bool IsReady(string placementId) => fill;

		public static void Show(string placementId, ShowOptions options)
		{
			Debug.Log("Unity Ads showing " + placementId);
			// The result is always Finished or Failed a second later and never Skipped, unlike
			// Unity Ads, where the player may skip a video.
			Engine.Later(1, () => options.resultCallback(fill ? ShowResult.Finished : ShowResult.Failed));
		}
	}
}

namespace GoogleMobileAds.Api
{
	public class AdRequest
	{
		public class Builder
		{
			public AdRequest Build() => new AdRequest();
		}
	}

	public class RewardBasedVideoAd
	{
		public static bool fill = true;
		internal static RewardBasedVideoAd instance;
		public static RewardBasedVideoAd Instance => instance ??= new RewardBasedVideoAd();
		public event EventHandler OnAdRewarded;
		bool loaded;

		/// <summary>
		/// Loading ends at once in this stub, with no network wait and no load events, whereas
		/// AdMob loads the video in the background.
		/// </summary>
		public void LoadAd(AdRequest request, string adUnitId) => loaded = fill;
		public bool IsLoaded() => loaded;

		public void Show()
		{
			loaded = false;
			Debug.Log("AdMob showing a rewarded video");
			// Each Show raises OnAdRewarded a second later, even when nothing was loaded, and
			// raises no opening or closing events. In AdMob, a player who closes the video early
			// gets no reward.
			Engine.Later(1, () => OnAdRewarded?.Invoke(this, EventArgs.Empty));
		}
	}
}

namespace UnityEngine.Purchasing
{
	public enum ProductType { NonConsumable }
	public enum InitializationFailureReason { PurchasingUnavailable }
	public enum PurchaseFailureReason { PaymentDeclined }
	public enum PurchaseProcessingResult { Complete }

	public interface IStoreListener
	{
		void OnInitialized(IStoreController controller, IExtensionProvider extensions);
		void OnInitializeFailed(InitializationFailureReason error);
		PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
		void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
	}

	public interface IStoreController
	{
		ProductCollection products { get; }
		void InitiatePurchase(Product product);
	}

	public interface IStoreExtension { }

	public interface IExtensionProvider
	{
		T GetExtension<T>() where T : IStoreExtension;
	}

	public interface IAppleExtensions : IStoreExtension
	{
		void RestoreTransactions(Action<bool> callback);
	}

	public static class AppleAppStore
	{
		public const string Name = "AppleAppStore";
	}

	public static class GooglePlay
	{
		public const string Name = "GooglePlay";
	}

	/// <summary>A product's identifiers, one a store.</summary>
	public class IDs : IEnumerable
	{
		internal readonly Dictionary<string, string> byStore = new Dictionary<string, string>();
		public void Add(string id, string store) => byStore[store] = id;
		IEnumerator IEnumerable.GetEnumerator() => byStore.GetEnumerator();
	}

	public class ProductDefinition
	{
		public string id, storeSpecificId;
	}

	public class ProductMetadata
	{
		public string localizedPriceString;
	}

	public class Product
	{
		public ProductDefinition definition;
		public ProductMetadata metadata;
		public bool availableToPurchase;
	}

	public class ProductCollection
	{
		public Product[] all;
		public Product WithID(string id) => all.FirstOrDefault(p => p.definition.id == id);
	}

	public class PurchaseEventArgs
	{
		public Product purchasedProduct;
	}

	public class StandardPurchasingModule
	{
		public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
	}

	public class ConfigurationBuilder
	{
		internal readonly List<Product> products = new List<Product>();

		public static ConfigurationBuilder Instance(StandardPurchasingModule module) => new ConfigurationBuilder();

		// The stand-in store sells each product at one price, under the phone's store identifier.
		public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
		{
			products.Add(new Product
			{
				definition = new ProductDefinition { id = id, storeSpecificId = storeIDs.byStore[GooglePlay.Name] },
				metadata = new ProductMetadata { localizedPriceString = "$0.99" },
				availableToPurchase = true,
			});
			return this;
		}
	}

	public static class UnityPurchasing
	{
		/// <summary>Only a test's own call sets this; the store then answers paid.</summary>
		public static bool answerPaid;

		public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
		{
			var store = new Store { listener = listener, products = new ProductCollection { all = builder.products.ToArray() } };
			Engine.Later(0.5f, () => listener.OnInitialized(store, store));
		}

		class Store : IStoreController, IExtensionProvider, IAppleExtensions
		{
			internal IStoreListener listener;
			readonly List<Product> bought = new List<Product>();
			public ProductCollection products { get; set; }

			public void InitiatePurchase(Product product) => Engine.Later(1, () =>
			{
				if (answerPaid)
				{
					bought.Add(product);
					listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = product });
				}
				else
					listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
			});

			public T GetExtension<T>() where T : IStoreExtension => (T)(object)this;

			public void RestoreTransactions(Action<bool> callback) => Engine.Later(1, () =>
			{
				callback(true);
				bought.ForEach(p => listener.ProcessPurchase(new PurchaseEventArgs { purchasedProduct = p }));
			});
		}
	}
}

namespace UnityEngine.Purchasing.Extension { }
