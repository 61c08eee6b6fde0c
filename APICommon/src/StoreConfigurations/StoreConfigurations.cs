/*
 * Defines one settings class per download store, each returning fixed values for its key, display
 * name, affiliate parameter, cart URLs and login flag, on top of the abstract StoreConfiguration
 * at the end. Callers reach the protected cart URLs only through GetViewCartURL and
 * GetCartLoginURL, which pass the URL through DoUrlRewrites first and then AddAffiliateTag. The
 * Stems classes derive from a store class and replace only Key and FriendlyName, inheriting every
 * other setting. No state is shared: each getter returns fixed text or a fixed flag, and each
 * setter discards what is assigned to it.
 */
using System;
using APICommon.Common;

namespace APICommon.StoreConfigurations
{
	#region Store configurations

	/// <summary>
	/// Used to centralise the Store/Download URLs and associated settings in one place
	/// </summary>
	internal class Beatport : StoreConfiguration
	{
		public override string Key
		{
			get { return "Beatport"; }
			// The empty setter is needed because the abstract property declares both get and set,
			// and an override must supply both; assignments are silently dropped, so the value can
			// only change by editing the getter.
			set { }
		}
		public override string FriendlyName
		{
			get { return "Beatport"; }
			set { }
		}
		public override bool UseAffiliateTag
		{
			get { return false; }
			set { }
		}
		public override string AffiliateTag
		{
			get { return ""; }
			set { }
		}
		public override string AffiliateId
		{
			get { return ""; }
			set { }
		}
		protected override string ViewCartURL
		{
			get { return "https://www.beatport.com/cart"; }
			set { }
		}

		protected override string CartLoginURL
		{
			get { return "http://www.beatport.com/cart"; }
			set { }
		}

		public override bool CartRequiresLogin
		{
			get { return true; }
			set { }
		}
	}
	/// <summary>
	/// Only the key and display name differ, so the cart URLs, login flag and disabled tagging all
	/// come from Beatport.
	/// </summary>
	internal class BeatportStems : Beatport
	{
		public override string Key
		{
			get { return "BeatportStems"; }
			set { }
		}
		public override string FriendlyName
		{
			get { return "Beatport Stems"; }
			set { }
		}
	}

	internal class Bandcamp : StoreConfiguration
	{
		public override string Key
		{
			get { return "Bandcamp"; }
			set { }
		}
		public override string FriendlyName
		{
			get { return "Bandcamp"; }
			set { }
		}
		public override bool UseAffiliateTag
		{
			get { return false; }
			set { }
		}
		public override string AffiliateTag
		{
			get { return ""; }
			set { }
		}
		public override string AffiliateId
		{
			get { return ""; }
			set { }
		}
		protected override string ViewCartURL
		{
			get { return "https://bandcamp.com/cart"; }
			set { }
		}

		protected override string CartLoginURL
		{
			get { return "https://bandcamp.com/login"; }
			set { }
		}

		public override bool CartRequiresLogin
		{
			get { return false; }
			set { }
		}
	}

	internal class Boomkat : StoreConfiguration
	{
		public override string Key
		{
			get { return "Boomkat"; }
			set { }
		}
		public override string FriendlyName
		{
			get { return "Boomkat"; }
			set { }
		}
		public override bool UseAffiliateTag
		{
			get { return false; }
			set { }
		}
		public override string AffiliateTag
		{
			get { return ""; }
			set { }
		}
		public override string AffiliateId
		{
			get { return ""; }
			set { }
		}
		protected override string ViewCartURL
		{
			get { return "https://boomkat.com/cart"; }
			set { }
		}

		protected override string CartLoginURL
		{
			get { return "https://boomkat.com/login"; }
			set { }
		}

		public override bool CartRequiresLogin
		{
			get { return false; }
			set { }
		}
	}

	internal class Bleep : StoreConfiguration
	{
		public override string Key
		{
			get { return "Bleep"; }
			set { }
		}
		public override string FriendlyName
		{
			get { return "Bleep"; }
			set { }
		}
		public override bool UseAffiliateTag
		{
			get { return false; }
			set { }
		}
		public override string AffiliateTag
		{
			get { return ""; }
			set { }
		}
		public override string AffiliateId
		{
			get { return ""; }
			set { }
		}
		protected override string ViewCartURL
		{
			get { return "https://bleep.com/cart/index"; }
			set { }
		}

		protected override string CartLoginURL
		{
			get { return "https://bleep.com/login/auth"; }
			set { }
		}

		public override bool CartRequiresLogin
		{
			get { return false; }
			set { }
		}
	}

	internal class Soundcloud : StoreConfiguration
	{
		public override string Key
		{
			get { return "Soundcloud"; }
			set { }
		}
		public override string FriendlyName
		{
			get { return "Soundcloud"; }
			set { }
		}
		public override bool UseAffiliateTag
		{
			get { return false; }
			set { }
		}
		public override string AffiliateTag
		{
			get { return ""; }
			set { }
		}
		public override string AffiliateId
		{
			get { return ""; }
			set { }
		}
		protected override string ViewCartURL
		{
			get { return ""; }
			set { }
		}

		protected override string CartLoginURL
		{
			get { return ""; }
			set { }
		}

		public override bool CartRequiresLogin
		{
			get { return false; }
			set { }
		}
	}

	/// <summary>
	/// Both cart URLs are empty strings, as in Soundcloud above; with tagging off, the Get methods
	/// return them unchanged.
	/// </summary>
	internal class FilterDJ : StoreConfiguration
	{
		public override string Key
		{
			get { return "FilterDJ"; }
			set { }
		}
		public override string FriendlyName
		{
			get { return "Filter.dj"; }
			set { }
		}
		public override bool UseAffiliateTag
		{
			get { return false; }
			set { }
		}
		public override string AffiliateTag
		{
			get { return ""; }
			set { }
		}
		public override string AffiliateId
		{
			get { return ""; }
			set { }
		}
		protected override string ViewCartURL
		{
			get { return ""; }
			set { }
		}

		protected override string CartLoginURL
		{
			get { return ""; }
			set { }
		}

		public override bool CartRequiresLogin
		{
			get { return false; }
			set { }
		}
	}

	/// <summary>
	/// The only class shown that overrides DoUrlRewrites, and one of the four with tagging on, so
	/// its cart URLs are first rewritten and then given the "at" parameter with AffiliateId as its
	/// value.
	/// </summary>
	internal class iTunes : StoreConfiguration
	{
		public override string Key
		{
			get { return "iTunes"; }
			set { }
		}
		public override string FriendlyName
		{
			get { return "iTunes"; }
			set { }
		}
		public override bool UseAffiliateTag
		{
			get { return true; }
			set { }
		}
		public override string AffiliateTag
		{
			get { return "at"; }
			set { }
		}
		public override string AffiliateId
		{
			get { return "YOUR_ITUNES_AFFILIATE_ID"; }
			set { }
		}
		protected override string ViewCartURL
		{
			get { return "https://itunes.apple.com/us"; }
			set { }
		}

		protected override string CartLoginURL
		{
			get { return "https://itunes.apple.com/us"; }
			set { }
		}

		public override bool CartRequiresLogin
		{
			get { return true; }
			set { }
		}

        internal override string DoUrlRewrites(string url)
        {
			return url.Replace("http://", "itms://").Replace("https://", "itms://");
		}
	}

	/// <summary>
	/// Derives from WhatPeoplePlay declared just below, which C# allows, and takes all of its
	/// settings except key and display name.
	/// </summary>
	internal class WhatPeoplePlayStems : WhatPeoplePlay
	{
		public override string Key
		{
			get { return "WhatPeoplePlayStems"; }
			set { }
		}
		public override string FriendlyName
		{
			get { return "What People Play Stems"; }
			set { }
		}
	}
	internal class WhatPeoplePlay : StoreConfiguration
	{
		public override string Key
		{
			get { return "What People Play"; }
			set { }
		}
		public override string FriendlyName
		{
			get { return "What People Play"; }
			set { }
		}
		public override bool UseAffiliateTag
		{
			get { return false; }
			set { }
		}
		public override string AffiliateTag
		{
			get { return ""; }
			set { }
		}
		public override string AffiliateId
		{
			get { return ""; }
			set { }
		}
		protected override string ViewCartURL
		{
			get { return "https://www.whatpeopleplay.com/profile/cart/"; }
			set { }
		}

		protected override string CartLoginURL
		{
			get { return "https://www.whatpeopleplay.com/profile/cart/"; }
			set { }
		}

		public override bool CartRequiresLogin
		{
			get { return false; }
			set { }
		}
	}

	/// <summary>
	/// Inherits Traxsource's cart URLs and its login requirement; only key and display name change.
	/// </summary>
	internal class TraxSourceStems : TraxSource
	{
		public override string Key
		{
			get { return "TraxsourceStems"; }
			set { }
		}
		public override string FriendlyName
		{
			get { return "Traxsource Stems"; }
			set { }
		}
	}
	internal class TraxSource : StoreConfiguration
	{
		public override string Key
		{
			get { return "Traxsource"; }
			set { }
		}
		public override string FriendlyName
		{
			get { return "Traxsource"; }
			set { }
		}
		public override bool UseAffiliateTag
		{
			get { return false; }
			set { }
		}
		public override string AffiliateTag
		{
			get { return ""; }
			set { }
		}
		public override string AffiliateId
		{
			get { return ""; }
			set { }
		}
		protected override string ViewCartURL
		{
			get { return "http://traxsource.com/cart"; }
			set { }
		}

		protected override string CartLoginURL
		{
			get { return "http://traxsource.com"; }
			set { }
		}

		public override bool CartRequiresLogin
		{
			get { return true; }
			set { }
		}
	}

	internal class TrackItDown : StoreConfiguration
	{
		public override string Key
		{
			get { return "TrackItDown"; }
			set { }
		}

		public override string FriendlyName
		{
			get { return "Trackitdown.net"; }
			set { }
		}
		public override bool UseAffiliateTag
		{
			get { return false; }
			set { }
		}
		public override string AffiliateTag
		{
			get { return ""; }
			set { }
		}
		public override string AffiliateId
		{
			get { return ""; }
			set { }
		}
		protected override string ViewCartURL
		{
			get { return "https://www.trackitdown.net/basket/"; }
			set { }
		}

		protected override string CartLoginURL
		{
			get { return "https://www.trackitdown.net/basket/"; }
			set { }
		}

		public override bool CartRequiresLogin
		{
			get { return false; }
			set { }
		}
	}

	/// <summary>
	/// Tagging is on with the parameter name "i", so both Soundeo URLs pass through URLStructure in
	/// AddAffiliateTag.
	/// </summary>
	internal class Soundeo : StoreConfiguration
	{
		public override string Key
		{
			get { return "Soundeo"; }
			set { }
		}
		public override string FriendlyName
		{
			get { return "Soundeo"; }
			set { }
		}
		public override bool UseAffiliateTag
		{
			get { return true; }
			set { }
		}
		public override string AffiliateTag
		{
			get { return "i"; }
			set { }
		}
		public override string AffiliateId
		{
			get { return "YOUR_SOUNDEO_AFFILIATE_ID"; }
			set { }
		}
		protected override string ViewCartURL
		{
			get { return "http://soundeo.com/account/favorites"; }
			set { }
		}

		protected override string CartLoginURL
		{
			get { return "http://soundeo.com"; }
			set { }
		}

		public override bool CartRequiresLogin
		{
			get { return true; }
			set { }
		}
	}

	/// <summary>
	/// Because UseAffiliateTag, AffiliateTag and AffiliateId are inherited, this class's URLs
	/// receive the same "ref" parameter as JunoDownload.
	/// </summary>
	internal class JunoDownloadStems : JunoDownload
	{
		public override string Key
		{
			get { return "JunoDownloadStems"; }
			set { }
		}
		public override string FriendlyName
		{
			get { return "Juno Download Stems"; }
			set { }
		}
	}
	internal class JunoDownload : StoreConfiguration
	{
		public override string Key
		{
			get { return "JunoDownload"; }
			set { }
		}
		public override string FriendlyName
		{
			get { return "Juno Download"; }
			set { }
		}
		public override bool UseAffiliateTag
		{
			get { return true; }
			set { }
		}
		public override string AffiliateTag
		{
			get { return "ref"; }
			set { }
		}
		public override string AffiliateId
		{
			get { return "YOUR_JUNO_AFFILIATE_ID"; }
			set { }
		}
		protected override string ViewCartURL
		{
			get { return "http://www.junodownload.com/cart/"; }
			set { }
		}

		protected override string CartLoginURL
		{
			get { return "http://www.junodownload.com/cart/"; }
			set { }
		}

		public override bool CartRequiresLogin
		{
			get { return false; }
			set { }
		}
	}

	internal class Dubseed : StoreConfiguration
	{
		public override string Key
		{
			get { return "Dubseed"; }
			set { }
		}
		public override string FriendlyName
		{
			get { return "Dubseed"; }
			set { }
		}
		public override bool UseAffiliateTag
		{
			get { return false; }
			set { }
		}
		public override string AffiliateTag
		{
			get { return ""; }
			set { }
		}
		public override string AffiliateId
		{
			get { return ""; }
			set { }
		}
		protected override string ViewCartURL
		{
			get { return "https://www.dubseed.com/cart"; }
			set { }
		}

		protected override string CartLoginURL
		{
			get { return "https://www.dubseed.com/users/sign_in"; }
			set { }
		}

		public override bool CartRequiresLogin
		{
			get { return true; }
			set { }
		}
	}

	/// <summary>
	/// Tagging is on with the parameter name "tag", and the cart needs a login first.
	/// </summary>
	internal class AmazonMp3 : StoreConfiguration
	{
		public override string Key
		{
			get { return "AmazonMp3"; }
			set { }
		}
		public override string FriendlyName
		{
			get { return "Amazon Mp3"; }
			set { }
		}
		public override bool UseAffiliateTag
		{
			get { return true; }
			set { }
		}
		public override string AffiliateTag
		{
			get { return "tag"; }
			set { }
		}
		public override string AffiliateId
		{
			get { return "YOUR_ASSOCIATE_TAG"; }
			set { }
		}
		protected override string ViewCartURL
		{
			get { return "http://www.amazon.com/gp/cart/view.html/ref=gno_flyout_viewcart?ie=UTF8"; }
			set { }
		}

		protected override string CartLoginURL
		{
			get
			{
				// The query values below are already percent-encoded, so any edited value must be
				// encoded the same way; AddAffiliateTag later adds the "tag" parameter to this
				// string through URLStructure.
				return "https://www.amazon.com/ap/signin?"
					+ "_encoding=UTF8"
					+ "&openid.assoc_handle=usflex"
					+ "&openid.claimed_id=http%3A%2F%2Fspecs.openid.net%2Fauth%2F2.0%2Fidentifier_select"
					+ "&openid.identity=http%3A%2F%2Fspecs.openid.net%2Fauth%2F2.0%2Fidentifier_select"
					+ "&openid.mode=checkid_setup"
					+ "&openid.ns=http%3A%2F%2Fspecs.openid.net%2Fauth%2F2.0"
					+ "&openid.ns.pape=http%3A%2F%2Fspecs.openid.net%2Fextensions%2Fpape%2F1.0"
					+ "&openid.pape.max_auth_age=0";
			}
			set { }
		}

		public override bool CartRequiresLogin
		{
			get { return true; }
			set { }
		}
	}

	/// <summary>
	/// Affiliate tagging is off and no login is required, so both identical cart URLs are returned
	/// as written.
	/// </summary>
	internal class DJTunes : StoreConfiguration
	{
		public override string Key
		{
			get { return "DJTunes"; }
			set { }
		}
		public override string FriendlyName
		{
			get { return "DJTunes.com"; }
			set { }
		}
		public override bool UseAffiliateTag
		{
			get { return false; }
			set { }
		}
		public override string AffiliateTag
		{
			get { return ""; }
			set { }
		}
		public override string AffiliateId
		{
			get { return ""; }
			set { }
		}
		protected override string ViewCartURL
		{
			get { return "http://www.djtunes.com/cart"; }
			set { }
		}

		protected override string CartLoginURL
		{
			get { return "http://www.djtunes.com/cart"; }
			set { }
		}

		public override bool CartRequiresLogin
		{
			get { return false; }
			set { }
		}
	}

	#endregion


	/// <summary>
	/// Base for all store settings: subclasses fix the values, and this class turns the protected
	/// URLs into finished ones.
	/// </summary>
	public abstract class StoreConfiguration
	{
		public abstract string Key { get; set; }
		public abstract string FriendlyName { get; set; }
		public abstract bool UseAffiliateTag { get; set; }
		public abstract string AffiliateTag { get; set; }
		public abstract string AffiliateId { get; set; }
		/// <summary>
		/// Kept protected so outside code cannot bypass the rewrite and tagging steps applied by
		/// the two Get methods below.
		/// </summary>
		protected abstract string ViewCartURL { get; set; }
		protected abstract string CartLoginURL { get; set; }
		public abstract bool CartRequiresLogin { get; set; }

		public string GetViewCartURL()
		{
			// Rewriting runs before tagging, so the affiliate parameter is added to the already
			// rewritten URL.
			return this.AddAffiliateTag(this.DoUrlRewrites(this.ViewCartURL));
		}

		public string GetCartLoginURL()
		{
			return this.AddAffiliateTag(this.DoUrlRewrites(this.CartLoginURL));
		}

		/// <summary>
		/// Public, so callers may also tag URLs other than the two cart URLs, such as product
		/// links, with this store's affiliate parameter.
		/// </summary>
		public string AddAffiliateTag(string url)
		{
			// A null URL, tagging switched off, or a null or empty parameter name all return the
			// input unchanged; AffiliateId is not checked, so it is passed on whatever it holds.
			if(url != null && this.UseAffiliateTag && !string.IsNullOrEmpty(this.AffiliateTag))
			{
				// The URL is parsed, the parameter named by AffiliateTag is set to AffiliateId,
				// and the rebuilt string from GetUrl is returned.
				URLStructure parsedURL = new URLStructure(url);
				parsedURL.UpdateParameter(this.AffiliateTag, this.AffiliateId);
				return parsedURL.GetUrl();
			}
			return url;
		}

		/// <summary>
		/// The default performs no rewrite; the iTunes class overrides it to change the scheme.
		/// </summary>
		internal virtual string DoUrlRewrites(string url) { return url; }
	}
}
