using System;

namespace GaldaVia.DalreNo.Backup.License
{
	/// <summary>
	/// Data class for license purchase information
	/// </summary>
	/// <remarks>
	/// <para>
	/// The license key class consists of name, purchase ID, issued date, 
	/// email, key, running number and version and both getters and setters.
	/// It also has events that are triggered when a property is changed.
	/// </para>
	/// </remarks>
	public class LicenseKey
	{
        private string _purchaseID;

		/// <summary>
		/// The purchase ID
		/// </summary>
		/// <value>String max 10</value>
		/// <remarks>
		/// Notify connected events if value is changed
		/// </remarks>
        public string PurchaseID
		{
			get { 
                return this._purchaseID; 
            }
			
			set 
			{ 
				// A longer value is cut, not rejected: "ABCDEFGHIJKL" is stored as "ABCDEFGHIJ". A
				// null value throws when Length is read.
				if (value.Length > 10)
				{
					this._purchaseID = value.Substring(0, 10);
				} 
				else
				{
					this._purchaseID = value;
				}
				// This is raised on every assignment, even when the stored value does not change.
				OnPurchaseIDChanged(this, new EventArgs());
			}
		}
		
		/// <summary>
		/// Event that is triggerd when property <see cref="PurchaseID"/> is changed
		/// </summary>
		public event EventHandler PurchaseIDChanged;
		protected void OnPurchaseIDChanged (object sender, EventArgs e) 
		{
            if (PurchaseIDChanged != null)
            {
                PurchaseIDChanged(sender, e);
            }
		}
		
        private string _runningNo;

		/// <summary>
		/// The running number, default 0001
		/// </summary>
		/// <value>String max 4</value>
		/// <remarks>
		/// Notify connected events if value is changed
		/// </remarks>
        public string RunningNo
		{
			get { 
                return this._runningNo; 
            }
			
			set 
			{ 
				// This keeps the leftmost four characters: "000123" is stored as "0001".
				if (value.Length > 4)
				{
					this._runningNo = value.Substring(0, 4);
				} 
				else
				{
					this._runningNo = value;
				}

				OnRunningNoChanged(this, new EventArgs());
			}
		}
		
		/// <summary>
		/// Event that is triggerd when property <see cref="RunningNo"/> is changed
		/// </summary>
		public event EventHandler RunningNoChanged;
		protected void OnRunningNoChanged (object sender, EventArgs e)  
		{   
            if (RunningNoChanged != null)
            {
                RunningNoChanged(sender, e);
            }
		}
		
        private string _name;

		/// <summary>
		/// The name of the purchaser
		/// </summary>
		/// <value>String max 100</value>
		/// <remarks>
		/// Notify connected events if value is changed
		/// </remarks>
        public string Name
		{
			get { 
                return this._name; 
            }
			
			set 
			{ 
                // Same truncation rule as PurchaseID, at 100 characters.
                if (value.Length > 100)
                {
                    this._name = value.Substring(0, 100);
                }
                else
                {
                    this._name = value;
                }
                OnNameChanged(this, new EventArgs());
			} 
		}
		
		/// <summary>
		/// Event that is triggerd when property <see cref="Name"/> is changed
		/// </summary>
		public event EventHandler NameChanged;
		protected void OnNameChanged (object sender, EventArgs e) 
		{ 
            if (NameChanged != null)
            {
                NameChanged(sender, e);
            }
		}
		
        private string _email;

		/// <summary>
		/// The email of the purchaser.
		/// </summary>
		/// <value>Email in string format max 100 characters</value>
		/// <remarks>
		/// Notify connected events if value is changed
		/// </remarks>
        public string Email
		{
			get { 
                return this._email; 
            }
			
			set 
			{ 
                // Only the length is limited; the address format is not checked.
                if (value.Length > 100)
                {
                    this._email = value.Substring(0, 100);
                }
                else
                {
                    this._email = value;
                }
                OnEmailChanged(this, new EventArgs());
			} 
		}

		/// <summary>
		/// Event that is triggerd when property <see cref="Email"/> is changed
		/// </summary>
        public event EventHandler EmailChanged;
        protected void OnEmailChanged(object sender, EventArgs e)
		{   
            if (EmailChanged != null)
            {
                EmailChanged(sender, e);
            }
		}
		
        private DateTime _issued;

		/// <summary>
		/// Date when this information was issued (added to database)
		/// </summary>
		/// <value>Date</value>
		/// <remarks>
		/// Notify connected events if value is changed
		/// </remarks>
        public DateTime Issued
		{
			get { 
                return this._issued; 
            }
			
			set { 
                // There is no validation. The event fires on every assignment.
                this._issued = value; 

				OnIssuedChanged(this, new EventArgs());
			}
		}
		
		/// <summary>
		/// Event that is triggerd when property <see cref="Issued"/> is changed
		/// </summary>
        public event EventHandler IssuedChanged;
        protected void OnIssuedChanged(object sender, EventArgs e) 
		{   
            if (IssuedChanged != null)
            {
                IssuedChanged(sender, e);
            }
		}
		
        private string _key;

		/// <summary>
		/// The generated license key
		/// </summary>
		/// <remarks>
		/// <para>
		/// Notify connected events if value is changed
		/// </para>
		/// </remarks>
		public string Key
		{
			get { 
                return this._key; 
            }
			
			set { 
                // Unlike the string properties above, Key has no length limit and accepts null.
                this._key = value; 

                OnKeyChanged(this, new EventArgs());
			}
		}
		
		/// <summary>
		/// Event that is triggerd when property <see cref="Key"/> is changed
		/// </summary>
        public event EventHandler KeyChanged;
        protected void OnKeyChanged(object sender, EventArgs e) 
		{   
            if (KeyChanged != null)
            {
                KeyChanged(sender, e);
            }
		}

        private int _version;

		/// <summary>
		/// The backup program version
		/// </summary>
		/// <remarks>
		/// <para>
		/// Notify connected events if value is changed
		/// </para>
		/// </remarks>
        public int Version
		{
			get { 
                return this._version; 
            }
			
			set 
			{ 
                // Any value is accepted, including zero and negatives.
                this._version = value; 

                OnVersionChanged(this, new EventArgs());
			}
		}
		
		/// <summary>
		/// Event that is triggerd when property <see cref="Version"/> is changed
		/// </summary>
        public event EventHandler VersionChanged;
        protected void OnVersionChanged(object sender, EventArgs e)
		{   
            if (VersionChanged != null)
            {
                VersionChanged(sender, e);
            }
		}
	}
}
