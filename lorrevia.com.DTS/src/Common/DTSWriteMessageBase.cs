/*
 * Writes information, warning and error messages to a shared log writer for derived classes,
 * taking message text from the "DTSCommon" resource by message code. Each write tags the entry
 * with a sub-module string made from the derived class's MethodName, a thread label chosen by the
 * caller and the current managed thread ID. The two exception variants use fixed codes 9998
 * (warning) and 9999 (error). They pass the caller's extra text and the formatted exception as the
 * two message values.
 */
using System;
using lorrevia.com.Bridge.Common;
using lorrevia.com.DTS.Resource;

namespace lorrevia.com.DTS.Common
{
    /// <summary>
    /// DTS ログメッセージ書込み継承要求クラス
    /// </summary>
    public abstract class DTSWriteMessageBase : DisposeBase
    {
        /// <summary>
        /// メソッド名
        /// </summary>
        public abstract string MethodName { get; }
        /// <summary>
        /// ログライター
        /// </summary>
        public BRGLogWriter BRGLogWriter { get; protected set; }
        /// <summary>
        /// メッセージリソース
        /// </summary>
        public DTSResource DTSResource_DTSCommon { get; protected set; }
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DTSWriteMessageBase()
        {
            // Every instance uses the writer returned by BRGLogWriter.FirstBRGLogWriter rather
            // than making its own. It sets OmitSubModuleInEventLog on that object each time a
            // derived class is constructed.
            BRGLogWriter = BRGLogWriter.FirstBRGLogWriter;
            BRGLogWriter.OmitSubModuleInEventLog = true;
            // Each instance loads its own DTSResource for "DTSCommon". All message codes passed to
            // the Write methods are looked up there.
            DTSResource_DTSCommon = new DTSResource("DTSCommon");
        }
        /// <summary>
        /// 情報メッセージの書込み
        /// </summary>
        /// <param name="inThreadName">スレッド名</param>
        /// <param name="inMessageCD">メッセージCD</param>
        /// <param name="inMessageValues">メッセージ値</param>
        public void WriteInformationMessage(string inThreadName, int inMessageCD, params string[] inMessageValues)
        {
            BRGLogWriter.WriteLogInformationMessage(doGetMessageSubModule(inThreadName), null, DTSResource_DTSCommon, inMessageCD, inMessageValues);
        }
        /// <summary>
        /// 警告メッセージの書込み
        /// </summary>
        /// <param name="inThreadName">スレッド名</param>
        /// <param name="inMessageCD">メッセージCD</param>
        /// <param name="inMessageValues">メッセージ値</param>
        public void WriteWarningMessage(string inThreadName, int inMessageCD, params string[] inMessageValues)
        {
            BRGLogWriter.WriteLogWarningMessage(doGetMessageSubModule(inThreadName), null, DTSResource_DTSCommon, inMessageCD, inMessageValues);
        }
        /// <summary>
        /// 警告メッセージ(例外付き)の書込み
        /// </summary>
        /// <param name="inThreadName">スレッド名</param>
        /// <param name="inMessage">追加メッセージ</param>
        /// <param name="inException">例外</param>
        public void WriteWarningExceptionMessage(string inThreadName, string inMessage, Exception inException)
        {
            // Code 9998 gets exactly two values, the extra message first and the exception text
            // second, so that resource entry must expect both in that order; the same holds for
            // 9999 below.
            BRGLogWriter.WriteLogWarningMessage(doGetMessageSubModule(inThreadName), null, DTSResource_DTSCommon, 9998, new string[] { inMessage, UserException.GetExceptionMessage(inException) });
        }
        /// <summary>
        /// エラーメッセージの書込み
        /// </summary>
        /// <param name="inThreadName">スレッド名</param>
        /// <param name="inMessageCD">メッセージCD</param>
        /// <param name="inMessageValues">メッセージ値</param>
        public void WriteErrorMessage(string inThreadName, int inMessageCD, params string[] inMessageValues)
        {
            BRGLogWriter.WriteLogErrorMessage(doGetMessageSubModule(inThreadName), null, DTSResource_DTSCommon, inMessageCD, inMessageValues);
        }
        /// <summary>
        /// エラーメッセージ(例外付き)の書込み
        /// </summary>
        /// <param name="inThreadName">スレッド名</param>
        /// <param name="inMessage">追加メッセージ</param>
        /// <param name="inException">例外</param>
        public void WriteErrorExceptionMessage(string inThreadName, string inMessage, Exception inException)
        {
            BRGLogWriter.WriteLogErrorMessage(doGetMessageSubModule(inThreadName), null, DTSResource_DTSCommon, 9999, new string[] { inMessage, UserException.GetExceptionMessage(inException) });
        }
        /// <summary>
        /// メッセージに付与するサブモジュール名を生成する
        /// </summary>
        private string doGetMessageSubModule(string inThreadName)
        {
            // Example: MethodName "UCSAPIControl" and inThreadName "CallAPI" on managed thread 12
            // give "UCSAPIControl/CallAPI(12)". The ID is read at call time, so it names the
            // thread doing the logging, not the one that built the object.
            return string.Format("{0}/{1}({2})", MethodName, inThreadName, System.Threading.Thread.CurrentThread.ManagedThreadId.ToString());
        }
    }
}
