namespace blog2blog.res {
	/// <summary>
	///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
	/// </summary>
	// Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
	// à l'aide d'un outil, tel que ResGen ou Visual Studio.
	// Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
	// avec l'option /str ou regénérez votre projet VS.
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
	[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
	[global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
	internal class Constants {
		
		private static global::System.Resources.ResourceManager resourceMan;
		
		private static global::System.Globalization.CultureInfo resourceCulture;
		
		[global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
		internal Constants() {
		}
		
		/// <summary>
		///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Resources.ResourceManager ResourceManager {
			get {
				if (object.ReferenceEquals(resourceMan, null)) {
					global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("blog2blog.res.Constants", typeof(Constants).Assembly);
					resourceMan = temp;
				}
				return resourceMan;
			}
		}
		
		/// <summary>
		///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
		///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
		/// </summary>
		[global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
		internal static global::System.Globalization.CultureInfo Culture {
			get {
				return resourceCulture;
			}
			set {
				resourceCulture = value;
			}
		}
		
		/// <summary>
		///   Recherche une chaîne localisée semblable à http://{0}/xmlrpc.php.
		///</summary>
		internal static string _bloggerapistring {
			get {
				return ResourceManager.GetString("_bloggerapistring", resourceCulture);
			}
		}
		
		/// <summary>
		///   Recherche une chaîne localisée semblable à blog2blog.
		///</summary>
		internal static string _clientname {
			get {
				return ResourceManager.GetString("_clientname", resourceCulture);
			}
		}
		
		/// <summary>
		///   Recherche une chaîne localisée semblable à {0}.blogspot.com.
		///</summary>
		internal static string _exampleBloggerURL {
			get {
				return ResourceManager.GetString("_exampleBloggerURL", resourceCulture);
			}
		}
		
		/// <summary>
		///   Recherche une chaîne localisée semblable à {0}.livejournal.com.
		///</summary>
		internal static string _exampleLJURL {
			get {
				return ResourceManager.GetString("_exampleLJURL", resourceCulture);
			}
		}
		
		/// <summary>
		///   Recherche une chaîne localisée semblable à {0}.spaces.msn.com.
		///</summary>
		internal static string _exampleMSNSpaces {
			get {
				return ResourceManager.GetString("_exampleMSNSpaces", resourceCulture);
			}
		}
		
		/// <summary>
		///   Recherche une chaîne localisée semblable à {0}.wordpress.com.
		///</summary>
		internal static string _exampleWordPressURL {
			get {
				return ResourceManager.GetString("_exampleWordPressURL", resourceCulture);
			}
		}
		
		/// <summary>
		///   Recherche une chaîne localisée semblable à http://{0}/interface/xmlrpc.
		///</summary>
		internal static string _ljapistring {
			get {
				return ResourceManager.GetString("_ljapistring", resourceCulture);
			}
		}
		
		/// <summary>
		///   Recherche une chaîne localisée semblable à L-.
		///</summary>
		internal static string _logentryprefix {
			get {
				return ResourceManager.GetString("_logentryprefix", resourceCulture);
			}
		}
		
		/// <summary>
		///   Recherche une chaîne localisée semblable à http://{0}/xmlrpc.php.
		///</summary>
		internal static string _wordpressapistring {
			get {
				return ResourceManager.GetString("_wordpressapistring", resourceCulture);
			}
		}
	}
}
