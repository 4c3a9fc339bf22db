namespace lordaTor
{
  /// <summary>
  /// 請求主機完成時所呼叫的委派
  /// </summary>
  public delegate void DVRNetCompleteCallBack(object sender, DVRNetCompleteEventArgs e);
}
