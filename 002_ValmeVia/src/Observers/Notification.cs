/*
 * Holds a notification's name, with an optional body and type; the shorter constructors chain to
 * the full one with nulls, and ToString prints each part, writing "null" for missing ones.
 */
using System;
using Observers.Interfaces;

namespace Observers
{
	public class Notification : INotification
	{
		private string m_name;
		private string m_type;
		private object m_body;
		
		public Notification ( string name ) : this(name, null, null)
		{
		}
		
		
		public Notification ( string name, object body ) : this(name, body, null)
		{
		}

		
		public Notification ( string name, object body, string type )
		{
			m_name = name;
			m_body = body;
			m_type = type;
		}

		public override string ToString()
		{
			string msg = "Notification Name: " + Name;
			msg += "\nBody:" + ((Body == null ) ? "null" : Body.ToString());
			msg += "\nType:" + ((Type == null ) ? "null" : Type);
			return msg;
		}


		/// <summary>
		/// Name can only be set at construction, while Body and Type can be reassigned.
		/// </summary>
		public virtual string Name
		{
			get{return m_name;}
		}

		
		public virtual object Body
		{
			get{return m_body;}
			set{m_body = value;}
		}

		
		public virtual string Type
		{
			get{return m_type;}
			set{m_type = value;}
		}
	}
}
