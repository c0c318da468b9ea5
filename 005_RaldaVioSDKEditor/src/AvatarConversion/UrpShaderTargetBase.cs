namespace RaldaVio.SDK.Editor.AvatarConversion {
	using RaldaVio.AvatarTransfer.Contract;
	using UnityEditor;
	using UnityEngine;

	/// <summary>
	/// Shared base for URP shader targets. Each concrete shader supplies its display
	/// name, description, shader name, suitability rules and factory; the URP pipeline
	/// flags and install info are provided here.
	/// </summary>
	internal abstract class UrpShaderTargetBase : IShaderTarget {
		public abstract string DisplayName { get; }
		public abstract string Description { get; }
		protected abstract string ShaderName { get; }

        public abstract ShaderSuitability GetSuitability(MaterialData materialData);

        public bool SupportsToonEffects => false;
		public virtual bool SupportsEmission => true;

		public bool IsAvailable => Shader.Find(ShaderName) != null;
		public ShaderInstallInfo InstallInfo => new ShaderInstallInfo(
			aa.ý._得(),
			aa.ý._α() + ShaderName + aa.ý._타(),
			null
		);

        public IMaterialFactory CreateFactory() {
			return CreateFactory(Shader.Find(ShaderName));
		}

		protected abstract IMaterialFactory CreateFactory(Shader shader);
	}
}
