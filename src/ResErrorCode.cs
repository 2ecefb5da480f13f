/// <summary>
/// Zero means success; the other values follow in declared order.
/// </summary>
public enum ResErrorCode
{
    res_sync_normal = 0,			//正常
    res_sync_time_out,				//下载超时
    res_sync_not_find_file,			//未搜寻到ab文件
}
