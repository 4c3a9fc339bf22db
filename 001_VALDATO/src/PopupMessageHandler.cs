using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

namespace VALDATO
{
	/// <summary>
	/// popup message handler provides a way to add popups on top of an application
	/// designed to produce the same function as a statusbar.text value, but in a much morenoticable manner.
	/// Usage: 
	///		public PopupMessageHandler pmh;
	///		pmh.MaxBoxes = 4; //this is the maximum number of popup messages at a given time. default = 5
	///		pmh.DefaultDisplayPeriod = 4; //the number of seconds each message stays displayed. will only apply for messages after this is set. default = 5 
	///		pmh.Dropspeed = 15; //number of pixels every tick the boxes will drop. default = 5;
	///		pmh.Ticklength = 15; //number of milliseconds between each iteration of the message loop. default = 10;
	///		pmh.InitialDrop = 4; //number of pixels a  new popup will appear above other ones. default = 5
	///		pmh.AddMessage("Popup with callback and default ttl", pmh, new PIDelegate(callPopupMenu), null);
	///		pmh.AddMessage("Popup without callback and user defined ttl", 4);
	///		
	///		the Callback and the associated object are used so that when a popup message is selected (double clicked) 
	///		the associated callback is called. optimally this would specify the tab on the main form that contains the 
	///		objects referred to in the popup message.
	/// </summary>
	public class PopupMessageHandler : System.ComponentModel.Component
	{
		/// <summary>
		/// Filled by the message loop and by AddMessage on the UI thread, so it is locked like boxes;
		/// the loop clears it once the dead boxes have left activeBoxes.
		/// </summary>
		private System.Collections.ArrayList deadBoxes = new ArrayList(); //stores references to the boxes that are to be disposed.
		/// <summary>
		/// Shared with callers of AddMessage, so it is locked on both enqueue and dequeue;
		/// activeBoxes is touched only by the loop thread.
		/// </summary>
		protected System.Collections.Queue boxes = new Queue();  //boxes are added to this queue, and then processed into the active box array.
		protected System.Collections.ArrayList activeBoxes= new ArrayList();  //stores references to the active boxes being processed and displayed.
		private System.Threading.Thread messageThread; //thread used for the message loop.
		
		protected int maxboxes = 5; //the maximum number of boxes at a time that may be active regardless of other queue size.
		protected int defaultDisplayPeriod = 5;  //default amount of time a display will be active for.
		protected int dropspeed = 5; //the number of pixels a box falls each iteration through the message loop.
		protected int timerInterval = 10; //the number of milliseconds between each iteration through the message loop.
		protected int initialDrop = 5; //the number of pixels between the full active boxes and the new active boxes on arrival.

		/// <summary>
		/// Signalled by AddMessage; the loop resets it only after both the active list and the
		/// queue are empty, which parks the thread instead of spinning.
		/// </summary>
		private ManualResetEvent hasPopups = new ManualResetEvent(false);
		protected bool showTimeInTitle=true;
		protected string title="Info";					//defalt title
		
		/// <summary>
		/// The maximum number of popupboxes at a given time. every popup box added to the queue after this is displayed will overflow into the queue.
		/// </summary>
		[Category("Behavior"), DefaultValue(5), Description("The maximum number of info boxes to display simultaneously")]
		public int MaxBoxes
		{
			get{return maxboxes;}
			set{maxboxes = value;}
		}

		/// <summary>
		/// The default amount a time a popupbox will be displayed 
		/// </summary>
		[Category("Behavior"), DefaultValue(5), Description("The default period of time in seconds, an info box will be displayed")]
		public int DefaultDisplayPeriod
		{
			get{return defaultDisplayPeriod;}
			set{
				if(value > 0)//verify this is a valid number
				{
					defaultDisplayPeriod = value;
				}
			}
		}

		/// <summary>
		/// Amount a popupbox will drop between loop iterations.
		/// </summary>
		[Category("Behavior"), DefaultValue(5), Description("The number of pixels a box will drop every tick if not directly on top of another")]
		public int Dropspeed
		{
			get{return dropspeed;}
			set{
				if(value > 0) //verify this is a valid number
				{
					dropspeed = value;
				}
				}
		}

		/// <summary>
		/// time between iterations through the message loop.
		/// </summary>
		[Category("Behavior"), DefaultValue(10), Description("The period for checking age and position of info boxes in milliseconds")]
		public int Ticklength
		{
			get{return timerInterval;}
			// Values under 10 are ignored, which keeps the loop from sleeping for less than 10 ms
			// per tick.
			set{if(value >= 10) //verify this is a valid value
				{
					timerInterval = value;
				}
			}
		}

		/// <summary>
		/// the amount in pixels a box will drop that does not start on top of another active one.
		/// </summary>
		[Category("Behavior"), DefaultValue(5), Description("The number of pixels a box will appear above other boxes")]
		public int InitialDrop
		{
			get{return initialDrop;}
			// Only 0 to 4 are accepted, so the declared default of 5 can never be set back once
			// changed.
			set{if(value >= 0 && value<5)
				{
					initialDrop = value;
				}
			}
		}

        [Category("Behavior"), DefaultValue(true), Description("Show the time in the titlebar if true")]
        public bool TimeInTitle
        {
            get { return showTimeInTitle; }
            set { showTimeInTitle = value; }
        }
        /// <summary>
        /// Title of the windows of Popup Infos
        /// </summary>
        [Category("Behavior"), DefaultValue("Info"), Description("The Title String of the Popup Infos")]
        public string WindowTitle
        {
            get { return title; }
            set { title = value; }
        }
		#region box container class
		protected class boxContainer
		{
			//stores timing information about a box.
			public PopupInfo box;
			/// <summary>
			/// Set from the ttl conversion but never counted down here; a box leaves only when Dead
			/// reports its form disabled.
			/// </summary>
			protected int ticksLeft;
			public bool started = false;
			public boxContainer(PopupInfo info, int ttl)
			{
				box = info;
				ticksLeft = ttl;
			}
			/// <summary>
			/// A box counts as dead once its form is disabled, not when its tick count runs out.
			/// </summary>
			public bool Dead()
			{
				if(box.Enabled == false)
				{
					return true;
				}
				else
				{
					return false;
				}
			}
			
		}
		#endregion
		/// <summary>
		/// Only one message is kept on screen: each new AddMessage removes the box added just
		/// before it.
		/// </summary>
		private boxContainer lastBoxContainer=null;
		// Required designer variable.
		private System.ComponentModel.Container components = null;

		public PopupMessageHandler(System.ComponentModel.IContainer container)
			: this()
		{
			///
			/// Required for Windows.Forms Class Composition Designer support
			///
			container.Add(this);
		}

		public PopupMessageHandler()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//
			InitializeComponent();

			setup();
		}

		private void setup() 
		{ 

			// Create the thread object, passing in the messageLoop instance method via a ThreadStart delegate. 
			messageThread = new Thread(new ThreadStart(messageLoop)); 
			messageThread.Name ="popMessageLoop";
			// Background thread, so the endless message loop never keeps the process alive after
			// the forms close.
			messageThread.IsBackground = true;
			// Start the thread 
			messageThread.Start(); 

		} 
 
		/// <summary>
		/// adds a message to the queue to be displayed. parameters defined are the message, an optional receiver control if a call back is desired, an optional PIdelgate callback, and a general parameter for the callback. the default display period is used.
		/// </summary>
		public void AddMessage(string text, Control receiver, PIDelegate pd, object arg)
		{
			AddMessage(text, receiver, pd, arg, DefaultDisplayPeriod);
		}

		/// <summary>
		/// adds a message to the queue with a defined amount of time to stay displayed.
		/// </summary>
		public void AddMessage(string text, Control receiver, PIDelegate pd, object arg, int ttl)
		{
			// The previous box goes to deadBoxes but stays in activeBoxes, so the loop still
			// positions it until its form disables itself.
			if(lastBoxContainer != null)
			{
				RemoveMessage(lastBoxContainer);
				lastBoxContainer = null;
			}
			PopupInfo popup = new PopupInfo(text,pd, receiver, arg);
			popup.DisplayPeriod = ttl;

            // The title is WindowTitle, followed by the time when TimeInTitle is true.
            if (showTimeInTitle) popup.Text = title + " " + DateTime.Now.ToLongTimeString();
            else popup.Text = title;
			
			// Seconds become loop ticks, e.g. ttl 5 with a 10 ms tick gives 5000 / 10 = 500 ticks.
			int frames = (ttl*1000)/ timerInterval;
			boxContainer bc =  new boxContainer(popup,frames);
			lastBoxContainer = bc;
			lock(this)
			{
				boxes.Enqueue(bc);
			}
			// Set outside the lock; waking the loop only after the enqueue means it finds the box
			// on its first pass.
			hasPopups.Set();
			
		}

		/// <summary>
		/// Add message to the Queue with the default timeout
		/// </summary>
		/// <param name="text">message text</param>
		public void AddMessage(string text)
		{
			AddMessage(text,null, null, null, defaultDisplayPeriod);
		}
		/// <summary>
		/// Add message to the Queue with the timeout value
		/// </summary>
		/// <param name="text">message text</param>
		/// <param name="ttl">time to live</param>
		public void AddMessage(string text, int ttl)
		{
			AddMessage(text,null,null, null, ttl);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}
		#endregion

		private void messageLoop()
		{
			while(true)
			{
				// Blocks while nothing is pending; a wait between ticks when the event is already
				// set returns at once.
				hasPopups.WaitOne();
				
				//see if any boxes need to be cleared away.
				foreach(boxContainer bc in activeBoxes)
				{
					if(bc.Dead())
					{
						if(bc.box.Created)
						{
							if(!bc.box.Disposing)
							{
								// Disposal is posted to the form's own UI thread, because a
								// control must not be torn down from this worker thread.
								bc.box.BeginInvoke(new CallMethod0(bc.box.DisposeHandler));
							}
						}
						lock(this)
						{
							deadBoxes.Add(bc);
						}
					}
				}
				//remove the dead boxes from the queue and do not resposition the boxes.
				//they should naturally disappear when the disposing frame is displayed.
				lock(this)
				{
					foreach(boxContainer bc in deadBoxes)
					{
						// Done in a second pass, because removing from activeBoxes inside the
						// enumerating foreach would throw.
						activeBoxes.Remove(bc);
					}
					deadBoxes.Clear();
				}
				
					
				
				// At most one box is promoted per tick, so a burst of messages appears one tick
				// apart rather than all at once.
				if(activeBoxes.Count < maxboxes && boxes.Count > 0)
				{
					boxContainer bc;
					//add box to active queue from queued stacked.
					lock(this)
					{
						bc = (boxContainer) boxes.Dequeue();
					}
						activeBoxes.Add(bc);
				} 
				
				//setup the initial position of the first box.  All others stack on top of it.

                    int top = Screen.PrimaryScreen.WorkingArea.Bottom;
				   foreach(boxContainer bc in activeBoxes)
					{
						top = setBoxPosition(bc, top);
					}
					Thread.Sleep(timerInterval);
                    // The event is reset only when nothing is showing and nothing is queued, so a
                    // pending box keeps the loop running; the lock keeps AddMessage from queuing a
                    // box between the check and the reset.
                    if (activeBoxes.Count == 0)
                    {
                        lock(this)
                        {
                            if (boxes.Count == 0) hasPopups.Reset();
                        }
                    }
			}
		}
		
		private void RemoveMessage(boxContainer bc)
		{
			//remove boxes from active queue
			if(bc.box.Created)
			{
				if(!bc.box.Disposing)
				{
					bc.box.BeginInvoke(new CallMethod0(bc.box.DisposeHandler));
				}
			}

			lock(this)
			{
				deadBoxes.Add(bc);
			}
		}
		
		protected int setBoxPosition(boxContainer bc, int top)
		{
			PopupInfo newPopup = bc.box;
			int drop =0;
			
			int newTop;
			// On its first tick a box is placed directly, without marshalling, initialDrop pixels
			// above the current stack, against the right edge.
			if(bc.started == false)
			{
				newTop = top - newPopup.Height - initialDrop;
				newPopup.Location = new Point(Screen.PrimaryScreen.WorkingArea.Right - newPopup.Width, newTop);
				bc.started = true;
				return newTop;
			}
			int finalBottom= newPopup.DesktopBounds.Bottom;
			
			// The box moves by at most dropspeed per tick and snaps exactly onto the floor when
			// closer; e.g. a gap of 12 with speed 5 moves 5, 5, then 2.
			if(System.Math.Abs( top  - finalBottom) > dropspeed)
			{
				drop = dropspeed;
			}
			else
			{
				drop = top  - finalBottom;
			}
			
			Point newPoint = new Point(newPopup.Location.X, newPopup.Location.Y + drop); 
			
			if(newPopup.Created)
			{
				if(!newPopup.Disposing)
				{
					// The move is posted asynchronously, so the top returned next may still be the
					// box's position before this move.
					newPopup.BeginInvoke(new CallMethod1(bc.box.SetLocationHandler), new object[]{newPoint});
					return newPopup.DesktopBounds.Top;
				}
			}
			// A box not yet created or already disposing does not raise the floor for the boxes
			// stacked above it.
			return top;
		}
		
	}
}
