  
	/// <summary>   
	/// Different shadow volume backend handling   
	/// </summary>   
	public enum ShadowVolumeBackend
	{		 
		/// <summary>   
		/// The highest quality (because of two-sided stencil) and most compatible, albeit sligthly slower.  
		/// </summary>   
		StencilBuffer,   
		/// <summary>   
		/// Slightly lower quality shadow volume clipping because of single-sided stencil.   
		/// </summary>   
		StencilBufferNoTwoSided,   
		/// <summary>   
		/// Shader compatibility featuring higher performance, especially on low-end hardware, but lacking sufficient clipping in difficult scenes.  
		/// </summary>   
		AlphaChannel,		 
		/// <summary>   
		/// Lowest quality shadow volume clipping for the maintained full compatibility.   
		/// </summary>   
		AlphaChannelNoBlendOp		 
	}
	
	/// <summary>
	/// A second enum in this file, also in the global namespace; BlinnPhong is 0 and CookTorrence
	/// is 1.
	/// </summary>
	public enum LuxLightingModels {
		BlinnPhong,
		CookTorrence      
	}
