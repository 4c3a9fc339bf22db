/*
 * Loads the viewer's localized text (button labels, image display titles, alarm, print, delete and
 * thumbnail messages) from the embedded "ImageViewer.IVResource" resources and exposes each one
 * through a read-only property. Every string is looked up once, in the constructor, for the
 * culture the thread has at that moment. Later culture changes do not affect an existing instance;
 * a new instance picks up the culture that is current when it is built.
 */
namespace ImageViewer
{
	using System;
	using System.Resources;
	using System.Reflection;
	using System.Threading;
	using System.Globalization;
  
	public class ResReader
	{
		/// <summary>
		/// Bound to the executing assembly, so the resources must be embedded in the same assembly
		/// as this class.
		/// </summary>
		private ResourceManager rm; //resourceManager
		/// <summary>
		/// Captured once, so every lookup in the constructor uses the same culture.
		/// </summary>
		private CultureInfo ci;
		
		//関数と処理の対応
		private String rs_btnReload;	 	//再読込み
		private String rs_btnStop;		//停止
		private String rs_btnClear;		//消去
		private String rs_btnPrint;		//印刷
		private String rs_btnDelete;		//削除
		private String rs_btnExit;		//終了
		private String rs_ImageShow_Title1; //画像日時 :
		private String rs_ImageShow_Title2; //表示対象 :
		private String rs_ImageShow_Alarm;	//アラーム発生
		
		//各種ワード
		private String rs_AlarmWord;		//[警報]
		private String rs_ErrorWord;		//[印刷状態]
		private String rs_PrintError;		//印刷エラーが発生しました!
		private String rs_PrintErrorTime;	//約61秒間停止
		private String rs_PrintString1;		//画像データ
		private String rs_PrintString2;		//から印刷
		private String rs_DelConfirm1;		//選択されている画像を削除しますよろしいですか?
		private String rs_NoThumbnails;		//起動時間が短かかったため、サムネールを作成できませんでした
		private String rs_LoadThumbnails;	//サムネール作成中です...その間、PictureModeでの画像表示はできませんのでご了承ください。

		public ResReader()
		{
			rm = new ResourceManager("ImageViewer.IVResource",System.Reflection.Assembly.GetExecutingAssembly());
			// The language follows the thread's CurrentCulture, not its CurrentUICulture.
			ci = Thread.CurrentThread.CurrentCulture;
			
			//関数と処理の対応
			rs_btnReload 			= rm.GetString("rs_btnReload", ci);
			rs_btnStop 			= rm.GetString("rs_btnStop", ci);
			rs_btnClear 			= rm.GetString("rs_btnClear", ci);
			rs_btnPrint 			= rm.GetString("rs_btnPrint", ci);
			rs_btnDelete 			= rm.GetString("rs_btnDelete", ci);
			rs_btnExit 			= rm.GetString("rs_btnExit", ci);
			rs_ImageShow_Title1		= rm.GetString("rs_ImageShow_Title1", ci);
			rs_ImageShow_Title2		= rm.GetString("rs_ImageShow_Title2", ci);
			rs_ImageShow_Alarm 		= rm.GetString("rs_ImageShow_Alarm", ci);

			//各種ワード
			rs_AlarmWord 			= rm.GetString("rs_AlarmWord",ci);
			// Each assignment is independent, so the order here need not match the field
			// declarations.
			rs_PrintError 			= rm.GetString("rs_PrintError",ci);
			rs_ErrorWord 			= rm.GetString("rs_ErrorWord",ci);
			rs_PrintErrorTime 		= rm.GetString("rs_PrintErrorTime",ci);
			rs_PrintString1 		= rm.GetString("rs_PrintString1",ci);
			rs_PrintString2 		= rm.GetString("rs_PrintString2",ci);
			rs_DelConfirm1 			= rm.GetString("rs_DelConfirm1",ci);
			rs_NoThumbnails 		= rm.GetString("rs_NoThumbnails",ci);
			rs_LoadThumbnails 		= rm.GetString("rs_LoadThumbnails",ci);
		}
		//関数と処理の対応
		public String btnReload{
			get{return rs_btnReload;}
		}
		public String btnStop{
			get{return rs_btnStop;}
		}
		public String btnClear{
			get{return rs_btnClear;}
		}
		public String btnPrint{
			get{return rs_btnPrint;}
		}
		public String btnDelete{
			get{return rs_btnDelete;}
		}
		public String btnExit{
			get{return rs_btnExit;}
		}
		public String ImageShow_Title1{
			get{return rs_ImageShow_Title1;}
		}
		public String ImageShow_Title2{
			get{return rs_ImageShow_Title2;}
		}
		public String ImageShow_Alarm{
			get{return rs_ImageShow_Alarm;}
		}
		public String AlarmWord{
			get{return rs_AlarmWord;}
		}
		public String PrintError{
			get{return rs_PrintError;}
		}
		public String ErrorWord{
			get{return rs_ErrorWord;}
		}
		public String PrintErrorTime{
			get{return rs_PrintErrorTime;}
		}
		public String PrintString1{
			get{return rs_PrintString1;}
		}
		public String PrintString2{
			get{return rs_PrintString2;}
		}
		public String DelConfirm1{
			get{return rs_DelConfirm1;}
		}
		public String NoThumbnails{
			get{return rs_NoThumbnails;}
		}
		public String LoadThumbnails{
			get{return rs_LoadThumbnails;}
		}
	}
}
