/*
 * Declares the operations a document-management web service server offers to clients: login calls
 * that return a ticket, then file, directory, search, trace and metadata calls that each take that
 * ticket. Most operations return bool and report failure text through an out parameter, so callers
 * check the result before using the other out values. Transfers are split into a start or init
 * call followed by repeated next calls, and the next calls carry no path, so the server must keep
 * the chosen file per ticket between them.
 */
using System;
using System.Data;

namespace Telvovio.WsDms.Common
{
    public interface IGWsdmsServer
    {
        //communication methods
        string WsHello();
        string WsHelloSession(string UserName);
        /// <summary>
        /// Each connect variant returns a ticket through an out parameter, and the other calls take
        /// it as their first argument.
        /// </summary>
        bool WsConnectSession(string sLoginData, out string CriptedTicket, out string ErrText);
        bool WsConnectPlain(string sLogin, string sPass, out string Ticket, out string ErrText);
        /// <summary>
        /// Takes one more value than WsConnectPlain; WsCreateSmsTicket takes the same login and
        /// password without it and returns only success and error text.
        /// </summary>
        bool WsConnectPlainSMS(string sLogin, string sPass, string sSmsT, out string Ticket, out string ErrText);
        bool WsCreateSmsTicket(string sLogin, string sPass, out string ErrText);
        /// <summary>
        /// Takes the ticket returned by a connect call.
        /// </summary>
        void WsDisconnect(string ticket);

        // status
        DataTable WsGetStatus();
        DataTable WsGetCurrentUserRights(string ticket, out string ErrorText);

        //file transfers
        bool WsUploadStart(string ticket, string PathName, string FileName, Int64 FileSize, bool CanOverWrite, out string ErrorText);
        bool WsUploadNext(string ticket, byte[] data, out string ErrorText);
        bool WsUploadFinish(string ticket, DateTime CreatedTime, DateTime ModifiedTime, out string ErrorText);
        bool WsUploadFinishCRC(string ticket, DateTime CreatedTime, DateTime ModifiedTime, out string crcstr, out string ErrorText);

        bool WsAppendDataInit(string ticket, string PathName, string FileName, out long Size, out string ErrorText);
        bool WsAppendDataNext(string ticket, byte[] data, out long Size, out string ErrorText);
        /// <summary>
        /// Passes the caller's size and gets back the server's size and a CRC string, so both sides
        /// can compare after each block.
        /// </summary>
        bool WsAppendDataNextCRC(string ticket, byte[] data, long localSize, out long serverSize, out string strCRC, out string ErrorText);

        bool WsGetDataInit(string ticket, string PathName, string FileName, out Int64 Size, out string ErrorText);
        /// <summary>
        /// Takes an explicit position, unlike WsDownloadNext, so blocks can be requested by offset
        /// within the Size returned from WsGetDataInit.
        /// </summary>
        bool WsGetDataNext(string ticket, Int64 position, out byte[] data, out string ErrorText);

        bool WsDownloadStart(string ticket, string PathName, string FileName, out string ErrorText);
        /// <summary>
        /// Called repeatedly until LastData comes back true.
        /// </summary>
        bool WsDownloadNext(string ticket, out byte[] data, out bool LastData, out string ErrorText);

        bool WsDeleteFile(string ticket, string PathName, string FileName, out string ErrorText);
        bool WsRenameFile(string ticket, string PathName, string FileName, string NewFileName, out string ErrorText);
        bool WsCopyFile(string ticket, string SrcPathName, string SrcFileName, string DestPathName, string DestFileName, bool CanOverWrite, bool DeleteSource, out string ErrorText);

        // file viewer
        bool WsDirList(string ticket, string PathName, out string[] Dirs, out string ErrorText);
        bool WsDirTree(string ticket, string PathName, out string[] Dirs, out string ErrorText);
        bool WsFilesList(string ticket, string PathName, out string[] Files, out string ErrorText);
        bool WsFileExists(string ticket, string PathName, string FileName, out string ErrorText);

        //set/get trace
        bool WsSetTrace(string ticket, bool TraceStatus, out string ErrorText);
        bool WsGetTracesList(string ticket, out string[] TraceFiles, out string ErrorText);
        bool WsDownloadTraceStart(string ticket, string FileName, out string ErrorText);
        bool WsDownloadTraceNext(string ticket, out byte[] data, out bool LastData, out string ErrorText);

        // file extra stement
        bool WsFileInfo(string ticket, string PathName, string FileName, out Int64 Size, out DateTime CreatedDate, out DateTime LastModifDate, out string GorCrc, out string ErrorText);
        /// <summary>
        /// Returns parallel arrays in which index i of each describes the same file.
        /// </summary>
        bool WsFilesInfoList(string ticket, string PathName, string FilesFilter, out string[] Files, out Int64[] Size, out DateTime[] CreatedDate, out DateTime[] LastModifDate, out string[] GorCrc, out string ErrorText);

        bool WsDirDelete(string ticket, string PathName, bool CanRecursiveDelete, out string ErrorText);
        bool WsDirMove(string ticket, string SrcPathName, string DestPathName, out string ErrorText);


        //file extra statement
        bool WsGetAllFilesInfo(string ticket, string PathName, bool Recursive, out string[] Files, out string[] Dirs, out Int64[] Size, out DateTime[] CreatedDate, out DateTime[] LastModifDate, out string[] GorCrc, out string ErrorText);
        bool WsDirMake(string ticket, string PathName, out string ErrorText);

        //windows search
        DataTable WsFullTextSearch(string ticket, string PathName, string[] WordsContents, out string ErrorText);
        DataTable WsFullTextExpressionSearch(string ticket, string PathName, string Expression, out string ErrorText);


        //set/get metadata
        bool WsSetMetadata(string ticket, string PathName, string Filename, string SystemMetadata, string CustomMetadata, out string ErrorText);
        bool WsGetMetadata(string ticket, string PathName, string Filename, out string SystemMetadata, out string CustomMetadata, out string ErrorText);
    }
}
