/*
 * Sends and receives GMessageObject instances through private queues on the local machine. Each
 * public call opens a queue by name and closes it before returning, so no handle outlives a call.
 * The queue is created first unless ReadMsg is told not to. Send labels a message with its event,
 * and Read deserializes the body as XML into a GMessageObject. Queue errors are caught and turned
 * into false, null or nothing.
 */
using System;
using System.Messaging;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Telvovio.WsDms.Common
{
	/// <summary>
	/// Class support message queueing
	/// </summary>
	public class GMessaging
	{
		/// <summary>
		/// Prefix for the local private-queue path; a name such as Orders becomes
		/// .\Private$\Orders.
		/// </summary>
		public const string C_MsgQNamePrefix=@".\Private$\";		

		//**************************************************************************************************************
		public static bool MsmqTest()
		{
			try
			{
				MessageQueue mq1=OpenOrCreateQ("WSDMSTestingMQ");									
				GMessageObject msgobj=new GMessageObject();
				msgobj.MessageEvent="WSDMSTESTEVENT";				
				Send(mq1,msgobj);
				// On failure Read returns null, so the comparison below throws
				// NullReferenceException, which the catch turns into false.
				GMessageObject readobj=Read(mq1);
				mq1.Close();
				DeleteQ("WSDMSTestingMQ");				
				return readobj.MessageEvent=="WSDMSTESTEVENT";
			}
			catch
			{
				return false;
			}
		}

		//**************************************************************************************************************
		public static void WriteMsg(string QName,GMessageObject msgobj)
		{
			try
			{
				// Creates the queue if it is absent. Any exception from creating, opening or
				// sending is dropped, so the caller gets no sign of failure.
				MessageQueue mq=OpenOrCreateQ(QName);
				Send(mq,msgobj);				
				mq.Close();
			}
			catch
			{
			}
		}
		public static void WriteMsg(string QName,string MsgEvent,params GMessageParam[] msgPrms)
		{
			GMessageObject msg=new GMessageObject();
			msg.MessageEvent=MsgEvent;
			foreach (GMessageParam msgPrm in msgPrms)
			{
				msg.MessageParams.Add(msgPrm);
			}
			WriteMsg(QName,msg);
		}

		//**************************************************************************************************************
		public static GMessageObject ReadMsg(string QName,bool CanCreateQ)
		{
			GMessageObject msgobj=null;
			try
			{
				MessageQueue mq=null;
				if (CanCreateQ)
				{
					mq=OpenOrCreateQ(QName);
				}
				else
				{
					// Open yields null for a missing queue and Read then yields null, so the
					// method returns null without creating anything.
					mq=Open(QName);
				}
                // Read waits on Receive until a message arrives, so this call does not return
                // while the queue is empty.
                msgobj = Read(mq);			
                if (mq!=null)
                {
                    mq.Close();
                }
            }
			catch
			{
				msgobj=null;
			}
			return msgobj;
		}
		public static bool ReadParsedMsg(string QName,bool CanCreateQ,out string MsgEventStr,out Dictionary<string,string> msgprmsDict)
		{
			bool bRet=false;
			MsgEventStr=string.Empty;
			msgprmsDict=new Dictionary<string, string>();
			try
			{
				GMessageObject msgobj=ReadMsg(QName,CanCreateQ);
				if (msgobj!=null)
				{
					MsgEventStr=msgobj.MessageEvent;
					foreach (GMessageParam msgprm in msgobj.MessageParams)
					{
						// Dictionary.Add throws on a repeated parameter name. The catch then
						// returns false with an empty event and dictionary, although the message
						// has already been taken off the queue.
						msgprmsDict.Add(msgprm.Name,msgprm.Value);
					}
					bRet=true;
				}
			}
			catch
			{
				bRet=false;
				MsgEventStr=string.Empty;				
				msgprmsDict=new Dictionary<string, string>();
			}
			return bRet;
		}

		//**************************************************************************************************************
		private static MessageQueue OpenOrCreateQ(string QName)
		{
			if (!MessageQueue.Exists(C_MsgQNamePrefix+QName))
			{
				MessageQueue.Create(C_MsgQNamePrefix+QName);
			}
			return new MessageQueue(C_MsgQNamePrefix+QName);
		}

		//**************************************************************************************************************
		private static MessageQueue Open(string QName)
		{
			if (MessageQueue.Exists(C_MsgQNamePrefix+QName))
			{
				return new MessageQueue(C_MsgQNamePrefix+QName);
			}
			return null;
		}

		//**************************************************************************************************************
		private static void DeleteQ(string QName)
		{
			if (MessageQueue.Exists(C_MsgQNamePrefix+QName))
			{				
				MessageQueue.Delete(C_MsgQNamePrefix+QName);
			}
		}

		//**************************************************************************************************************
		private static void Send(MessageQueue mq,GMessageObject msgobj)
		{
			if (mq!=null)
			{
				mq.Send(msgobj,"WSDMS-"+msgobj.MessageEvent);
			}
		}

		//**************************************************************************************************************
		private static GMessageObject Read(MessageQueue mq)
		{
			GMessageObject msgobj=null;
			try
			{
				if (mq!=null)
				{
					Message msg=mq.Receive();					
					// The formatter is set after Receive and before Body is read, with the target
					// type given, so the XML body deserializes as a GMessageObject.
					msg.Formatter=new XmlMessageFormatter(new Type[] {typeof(GMessageObject)});
					msgobj=(GMessageObject)msg.Body;					
				}
			}
			catch
			{
				msgobj=null;
			}
			return msgobj;
		}
	}
}
