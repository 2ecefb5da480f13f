/*
 * Declares the text keys for the environment panel; EnvPanelController calls GetText on each one
 * to fill its titles, descriptions and format strings.
 */
namespace Base
{
	public class LanguageEnvKeys:EnumP
	{
		public static E env_value=new E(en,"env_value");
		public static E env_desc=new E(en,"env_desc");
		public static E env_desc1=new E(en,"env_desc1");
		public static E develop_value=new E(en,"develop_value");
		public static E develop_desc=new E(en,"develop_desc");
		public static E develop_desc1=new E(en,"develop_desc1");
		public static E env_productivity=new E(en,"env_productivity");
		public static E env_upgrade_env=new E(en,"env_upgrade_env");
		public static E env_upgrade_product=new E(en,"env_upgrade_product");
	}
}
