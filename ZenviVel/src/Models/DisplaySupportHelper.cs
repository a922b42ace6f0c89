using ProArtClrLib;
using PelneZaContracts.DataType;

namespace ZenviVel.Models
{
	/// <summary>
	/// Per-model capability tables. Every lookup upper-cases the name first, so the Constants
	/// values have to be upper case or they never match.
	/// </summary>
	public static class DisplaySupportHelper
	{
		public enum DDCSupportType
		{
			BRIVERIA_PASupportDDC,
			BRIVERIA_PANonSupportDDC,
			BRIVERIA_PAVSeriesSupportDDC,
			BRIVERIA_PAVSeriesNonSupportDDC,
			ThirdParty
		}

		public enum EmbeddedSensorPosition
		{
			NotSupport = 0,
			LeftTop,
			CenterTop,
			RightTop,
			LeftMiddle,
			Center,
			RightMiddle,
			LeftBottom,
			CenterBottom,
			RightBottom
		}

		public enum PanelType
		{
			LCD,
			OLED,
			MicroLED,
		}

		// Category A: PA series models that is filtered by LKEx
		// Category B: Proart Studio series models that is release in Oct, 2023
		// only Category B is support CD. CD visilbility only changed in Category A models.

		public static ProductLine IsSupportZenviVel(string modelName)
		{
			// Unlisted models fall into ThirdParty, which is the third-party path for the rest of
			// the app.
			switch (modelName.ToUpper())
			{
				case Constants.PRODUCT_MH3281A:
				case Constants.PRODUCT_HA3281A:

				case Constants.PRODUCT_MH2441A:
				case Constants.PRODUCT_MH2741A:
				case Constants.PRODUCT_HA2441A:
				case Constants.PRODUCT_HA2741A:
					return ProductLine.ProArt_Studio;
				case Constants.PRODUCT_PA32UCX: // LKEx
				case Constants.PRODUCT_PA27UCX: // LKEx
				case Constants.PRODUCT_PA32UCG: // LCD, DDC support, version <= 67
				case Constants.PRODUCT_PA32UCR: // LCD, DDC support, version <= 67
				case Constants.PRODUCT_PA32DC: // OLED, DDC support, version >= 51
				case Constants.PRODUCT_PA27DCE: // OLED, DDC support, version >= 23
				case Constants.PRODUCT_PA32UCXR: // LKEx
				case Constants.PRODUCT_PA24US: // LKEx
				case Constants.PRODUCT_PA32KCX: // LKEx
				case Constants.PRODUCT_PA32UCDM: // OLED, DDC support, version >= 5
				case Constants.PRODUCT_PA32UCE: // LCD, DDC support, version >= 15
				case Constants.PRODUCT_PA27UCGE: // LCD, DDC support, version >= 14
				case Constants.PRODUCT_PA32UCDMR: // OLED, pending
				case Constants.PRODUCT_PA32UCDMR_K: // OLED, pending
				case Constants.PRODUCT_PA27UCDMR: // OLED, pending
				case Constants.PRODUCT_PA32USD:
				case Constants.PRODUCT_PA27USD:
				case Constants.PRODUCT_PQ099:
				case Constants.PRODUCT_PQ09U:
				case Constants.PRODUCT_PQ09CF:
				case Constants.PRODUCT_PQ09UC:
				case Constants.PRODUCT_PQ079:
				case Constants.PRODUCT_PQ07U:
				case Constants.PRODUCT_PQ07UC:
					return ProductLine.ProArt;
				default:
					return ProductLine.ThirdParty; // 第三方
			}
		}

		/// <summary>
		/// An unknown model defaults to LCD.
		/// </summary>
		public static PanelType GetPanelType(string modelName)
		{
			switch (modelName.ToUpper())
			{
				case Constants.PRODUCT_MH3281A:
				case Constants.PRODUCT_HA3281A:
					return PanelType.OLED;
				case Constants.PRODUCT_PA32DC: // OLED, DDC support, version >= 51
				case Constants.PRODUCT_PA27DCE: // OLED, DDC support, version >= 23
				case Constants.PRODUCT_PA32UCDM: // OLED, DDC support, version >= 5
				case Constants.PRODUCT_PA32UCDMR: // OLED, pending
				case Constants.PRODUCT_PA32UCDMR_K: // OLED, pending
				case Constants.PRODUCT_PA27UCDMR: // OLED, pending
				case Constants.PRODUCT_PA32USD:
				case Constants.PRODUCT_PA27USD:
					return PanelType.OLED;
				case Constants.PRODUCT_PQ099:
				case Constants.PRODUCT_PQ09U:
				case Constants.PRODUCT_PQ09CF:
				case Constants.PRODUCT_PQ09UC:
				case Constants.PRODUCT_PQ079:
				case Constants.PRODUCT_PQ07U:
				case Constants.PRODUCT_PQ07UC:
					return PanelType.MicroLED;
				default:
					return PanelType.LCD; // 第三方
			}
		}

		/// <summary>
		/// NotSupport is 0, so a default enum value means the model has no embedded sensor.
		/// </summary>
		public static EmbeddedSensorPosition GetEmbeddedSensorSupport(string modelName)
		{
			switch (modelName.ToUpper())
			{
				case Constants.PRODUCT_MH3281A:
				case Constants.PRODUCT_HA3281A:
					return EmbeddedSensorPosition.CenterTop;
				case Constants.PRODUCT_PA32DC:
					return EmbeddedSensorPosition.CenterTop;
				case Constants.PRODUCT_PA24US:
				case Constants.PRODUCT_PA32UCXR:
				case Constants.PRODUCT_PA32KCX:
					return EmbeddedSensorPosition.LeftBottom;
				case Constants.PRODUCT_PA32UCE:
				case Constants.PRODUCT_PA27UCGE:
				case Constants.PRODUCT_PA32USD:
				case Constants.PRODUCT_PA27USD:
					return EmbeddedSensorPosition.CenterBottom;
				default:
					return EmbeddedSensorPosition.NotSupport;
			}
		}

		public static bool IsSupportUniformity(string modelName)
		{
			switch (modelName.ToUpper())
			{
				case Constants.PRODUCT_MH2441A:
				case Constants.PRODUCT_MH2741A:
				case Constants.PRODUCT_PA32UCX: // LKEx
				case Constants.PRODUCT_PA27UCX: // LKEx
				case Constants.PRODUCT_PA32UCG: // LCD, DDC support, version <= 67
				case Constants.PRODUCT_PA32UCR: // LCD, DDC support, version <= 67
				case Constants.PRODUCT_PA32UCXR: // LKEx
				case Constants.PRODUCT_PA24US: // LKEx
				case Constants.PRODUCT_PA32KCX: // LKEx
				case Constants.PRODUCT_PA27UCGE: // LCD, DDC support, version <= 3
					return true;
				default:
					return false; // 第三方
			}
		}

		/// <summary>
		/// A model listed here also needs an entry in PresetModeHelper.PresetModeDictionary,
		/// because DisplayConfigSetting indexes that dictionary for every model that passes this
		/// check.
		/// </summary>
		public static bool IsSupportPresetMode(string modelName)
		{
			switch (modelName.ToUpper())
			{
				case Constants.PRODUCT_MH3281A:
				case Constants.PRODUCT_HA3281A:
				case Constants.PRODUCT_MH2441A:
				case Constants.PRODUCT_MH2741A:
				case Constants.PRODUCT_HA2441A:
				case Constants.PRODUCT_HA2741A:
				case Constants.PRODUCT_PA32UCG: // LCD, DDC support, version <= 67
				case Constants.PRODUCT_PA32UCR: // LCD, DDC support, version <= 67
				case Constants.PRODUCT_PA32DC: // OLED, DDC support, version >= 51
				case Constants.PRODUCT_PA27DCE: // OLED, DDC support, version >= 23
				case Constants.PRODUCT_PA32UCXR: // LKEx
				case Constants.PRODUCT_PA24US: // LKEx
				case Constants.PRODUCT_PA32KCX: // LKEx
				case Constants.PRODUCT_PA32UCDM: // OLED, DDC support, version >= 5
				case Constants.PRODUCT_PA32UCE: // LCD, DDC support, version >= 15
				case Constants.PRODUCT_PA27UCGE: // LCD, DDC support, version >= 14
				case Constants.PRODUCT_PA32UCDMR: // OLED, pending
				case Constants.PRODUCT_PA32UCDMR_K: // OLED, pending
				case Constants.PRODUCT_PA27UCDMR: // OLED, pending
				case Constants.PRODUCT_PA32USD:
				case Constants.PRODUCT_PA27USD:
				case Constants.PRODUCT_PQ099:
				case Constants.PRODUCT_PQ09U:
				case Constants.PRODUCT_PQ09CF:
				case Constants.PRODUCT_PQ09UC:
				case Constants.PRODUCT_PQ079:
				case Constants.PRODUCT_PQ07U:
				case Constants.PRODUCT_PQ07UC:
					return true;
				default:
					return false; // 第三方
			}
		}

		/// <summary>
		/// Returns false for every model.
		/// </summary>
		public static bool IsSuppotUsageHour(string modelName)
		{
			return false;
		}

		/// <summary>
		/// Any model not listed, third-party ones included, gets 2 user modes.
		/// </summary>
		public static int SupportUserModeCount(string modelName)
		{
			switch (modelName.ToUpper())
			{
				case Constants.PRODUCT_HA2441A:
				case Constants.PRODUCT_HA2741A:
					return 1;
				case Constants.PRODUCT_MH2441A:
				case Constants.PRODUCT_MH2741A:
					return 2;
				case Constants.PRODUCT_PA32UCXR: // LKEx
				case Constants.PRODUCT_PA24US: // LKEx
				case Constants.PRODUCT_PA32DC: // OLED, DDC support, version >= 51
				case Constants.PRODUCT_PA32KCX: // LKEx
				case Constants.PRODUCT_PA32UCDM: // OLED, DDC support, version >= 5
				case Constants.PRODUCT_PA32UCE: // LCD, DDC support, version >= 15
				case Constants.PRODUCT_PA27UCGE: // LCD, DDC support, version >= 14
				case Constants.PRODUCT_PA32UCDMR: // OLED, pending
				case Constants.PRODUCT_PA32UCDMR_K: // OLED, pending
				case Constants.PRODUCT_PA27UCDMR: // OLED, pending
				case Constants.PRODUCT_PA32USD:
				case Constants.PRODUCT_PA27USD:
				case Constants.PRODUCT_PQ099:
				case Constants.PRODUCT_PQ09U:
				case Constants.PRODUCT_PQ09CF:
				case Constants.PRODUCT_PQ09UC:
				case Constants.PRODUCT_PQ079:
				case Constants.PRODUCT_PQ07U:
				case Constants.PRODUCT_PQ07UC:
					return 3;
				default:
					return 2;
			}
		}

		public static bool IsSupportUserNameAlias(string modelName)
		{
			switch (modelName.ToUpper())
			{
				case Constants.PRODUCT_PA32UCXR: // LKEx
				case Constants.PRODUCT_PA32DC: // OLED, DDC support, version >= 51
				case Constants.PRODUCT_PA24US: // LKEx
				case Constants.PRODUCT_PA32KCX: // LKEx
				case Constants.PRODUCT_PA32UCDM: // OLED, DDC support, version >= 5
				case Constants.PRODUCT_PA32UCE: // LCD, DDC support, version >= 15
				case Constants.PRODUCT_PA27UCGE: // LCD, DDC support, version >= 14
				case Constants.PRODUCT_PA32UCDMR: // OLED, pending
				case Constants.PRODUCT_PA32UCDMR_K: // OLED, pending
				case Constants.PRODUCT_PA27UCDMR: // OLED, pending
				case Constants.PRODUCT_PA32USD:
				case Constants.PRODUCT_PA27USD:
				case Constants.PRODUCT_PQ099:
				case Constants.PRODUCT_PQ09U:
				case Constants.PRODUCT_PQ09CF:
				case Constants.PRODUCT_PQ09UC:
				case Constants.PRODUCT_PQ079:
				case Constants.PRODUCT_PQ07U:
				case Constants.PRODUCT_PQ07UC:
					return true;
				default:
					return false; // 第三方
			}
		}

		public static bool IsSupportDICOM_0(string modelName)
		{
			switch (modelName.ToUpper())
			{
				case Constants.PRODUCT_HA3281A:
				case Constants.PRODUCT_MH3281A:
				case Constants.PRODUCT_HA2441A:
				case Constants.PRODUCT_MH2441A:
				case Constants.PRODUCT_HA2741A:
				case Constants.PRODUCT_MH2741A:
					return true;
				default:
					return false;
			}
		}

		public static bool IsRequireAdmin(string modelName)
		{
			switch (modelName.ToUpper())
			{
				case Constants.PRODUCT_PA32UCG:
				case Constants.PRODUCT_PA32UCR:
					return true;
				default:
					return false;
			}
		}

		public static bool IsSupportExportSelfKReport(string modelName)
		{
			switch (modelName.ToUpper())
			{
				case Constants.PRODUCT_HA3281A:
				case Constants.PRODUCT_MH3281A:
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// The explicit cases take priority; only after them are names starting with "PA" and
		/// ending in 'V' treated as V series without DDC.
		/// </summary>
		public static DDCSupportType GetCalibrationSupportType(string modelName)
		{
			switch (modelName.ToUpper())
			{
				// PA Support DDC
				case Constants.PRODUCT_PA32KCX: // LKEx
				case Constants.PRODUCT_PA32UCE: // LCD, DDC support, version >= 15
				case Constants.PRODUCT_PA27UCGE: // LCD, DDC support, version >= 14
				case Constants.PRODUCT_PA32UCDM: // OLED, DDC support, version >= 5
				case Constants.PRODUCT_PA32UCDMR: // OLED, pending
				case Constants.PRODUCT_PA32UCDMR_K: // OLED, pending
				case Constants.PRODUCT_PA27UCDMR: // OLED, pending
				case Constants.PRODUCT_PA32USD:
				case Constants.PRODUCT_PA27USD:
				case Constants.PRODUCT_PQ099:
				case Constants.PRODUCT_PQ09U:
				case Constants.PRODUCT_PQ09CF:
				case Constants.PRODUCT_PQ09UC:
				case Constants.PRODUCT_PQ079:
				case Constants.PRODUCT_PQ07U:
				case Constants.PRODUCT_PQ07UC:
					return DDCSupportType.BRIVERIA_PASupportDDC;
				// PA Not Support DDC
				case Constants.PRODUCT_PA32UCX: // LKEx
				case Constants.PRODUCT_PA27UCX: // LKEx
				case Constants.PRODUCT_PA32UCG: // LCD, DDC support, version <= 67
				case Constants.PRODUCT_PA32UCR: // LCD, DDC support, version <= 67
				case Constants.PRODUCT_PA32DC: // OLED, DDC support, version >= 51
				case Constants.PRODUCT_PA27DCE: // OLED, DDC support, version >= 23
				case Constants.PRODUCT_PA24US: // LKEx
				case Constants.PRODUCT_PA32UCXR: // LKEx
				case Constants.PRODUCT_MH3281A:
				case Constants.PRODUCT_HA3281A:
				case Constants.PRODUCT_MH2441A:
				case Constants.PRODUCT_MH2741A:
				case Constants.PRODUCT_HA2441A:
				case Constants.PRODUCT_HA2741A:
					return DDCSupportType.BRIVERIA_PANonSupportDDC;
				// V Support DDC
				case Constants.PRODUCT_PA24ACRV: // 2023/11/24 Release
				case Constants.PRODUCT_PA27JCV: // 2024/06/12 Release
				case Constants.PRODUCT_PA32QCV: // 2024/06/12 Release
					return DDCSupportType.BRIVERIA_PAVSeriesSupportDDC;
				default:
					// Example: "PA27ACV" is not in the list, so it gets
					// BRIVERIA_PAVSeriesNonSupportDDC, while "PA27JCV" is listed and gets
					// BRIVERIA_PAVSeriesSupportDDC.
					if (modelName.ToUpper().StartsWith("PA") && modelName.ToUpper().EndsWith('V'))
					{
						// Other V Not support DDC
						return DDCSupportType.BRIVERIA_PAVSeriesNonSupportDDC;
					}
					else
					{
						return DDCSupportType.ThirdParty;
					}
			}
		}
	}
}
