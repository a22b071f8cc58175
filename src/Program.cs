/*
 * Reads fourteen command-line arguments, packs them into position arrays and a search zone, calls
 * the native XingDi_SCX routine, and writes the points it returns to a JSON file. The native call
 * sets an unmanaged buffer of LOP_Len triples, which Main copies into managed memory and splits
 * into DtoLinePoint objects. One status line goes to the console: "0 " on success, or "1 " plus a
 * message on a wrong argument count or any exception.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace XingDiSCX
{
    class Program
    {
        /// <summary>
        /// The library is loaded at run time by DllImport, so a missing library fails only at the
        /// first call, inside the try block in Main.
        /// </summary>
        const string DLLNAME = "DLL_LHDW32.dll";

        #region DLL_LHDW32.dll
        /// <summary>
        /// 状态矢量方式
        /// </summary>
        /// <param name="main_sat_pos">主卫星三轴位置</param>
        /// <param name="wx_rec_pos">无线电经纬度（度）</param>
        /// <param name="ref_pos">脚踏点经纬度</param>
        /// <param name="Zone">经纬范围度数组</param>
        /// <param name="target_dto">目标无线电波的 DTO</param>
        [DllImport(DLLNAME, EntryPoint = "XingDi_SCX", SetLastError = true, CallingConvention = CallingConvention.Cdecl)]
        public static extern void XingDi_SCX(
            double[] main_sat_pos,
            double[] wx_rec_pos,
            double[] cdb_rec_pos,
            double[] ref_pos,
            double[] Zone,
            double target_dto,
            double ref_dto,
            out IntPtr LOP_Value,
            ref int LOP_Len);

        #endregion

        static void Main(string[] args)
        {
            try
            {
                // The arguments are one file name plus thirteen numbers; any other count prints
                // the error line and writes no file.
                if (args.Length == 14)
                {
                    int i = 0;
                    string fileName = args[i++];
                    //主卫星X轴，Y轴，Z
                    double sat_x = System.Convert.ToDouble(args[i++]);
                    double sat_y = System.Convert.ToDouble(args[i++]);
                    double sat_z = System.Convert.ToDouble(args[i++]);
                    // Only three coordinates are supplied, so the last three slots of the
                    // six-element array are passed as zeros.
                    double[] main_sat_pos = { sat_x, sat_y, sat_z, 0, 0, 0 };
                    //无线电经度，无线电纬度
                    double wxx = System.Convert.ToDouble(args[i++]);
                    double wxy = System.Convert.ToDouble(args[i++]);
                    // Each two-value position is padded with a zero third element.
                    double[] wx_rec_pos = { wxx, wxy, 0 };
                    //地大点经，地大点纬
                    double dx = System.Convert.ToDouble(args[i++]);
                    double dy = System.Convert.ToDouble(args[i++]);
                    double[] cdb_rec_pos = { dx, dy, 0 };
                    //脚踏点x，脚踏点y
                    double jx = System.Convert.ToDouble(args[i++]);
                    double jy = System.Convert.ToDouble(args[i++]);
                    double[] ref_pos = { jx, jy, 0 };
                    //目标无线电波的 DTO
                    double mDTO = System.Convert.ToDouble(args[i++]);
                    double rDTO = System.Convert.ToDouble(args[i++]);
                    //生成位置线的区域
                    double zone_lat = System.Convert.ToDouble(args[i++]);
                    double zone_lon = System.Convert.ToDouble(args[i++]);
                    // The longitude window is 30 degrees either side of zone_lon, clipped to [-85,
                    // 85]; for example, zone_lon 70 gives 40..100, which is clipped to 40..85.
                    double it_Lon_min = zone_lon - 30.0;
                    double it_Lon_max = zone_lon + 30.0;
                    if (it_Lon_min < -85)
                    {
                        it_Lon_min = -85;
                    }
                    if (it_Lon_max > 85)
                    {
                        it_Lon_max = 85;
                    }

                    //得到返回点
                    List<DtoLinePoint> dts = new List<DtoLinePoint>();

                    IntPtr LOP_Value;
                    int LOP_Len = 0;
                    // The order is lon min, lon max, lat min, lat max, and the latitude bounds are
                    // not clipped, so zone_lat 10 gives -20..40.
                    double[] Zone = { it_Lon_min, it_Lon_max, zone_lat - 30, zone_lat + 30 };
                    // Both DTO arguments are multiplied by 0.000001 first, so an input of 250
                    // reaches the native code as 0.00025. The routine sets LOP_Value and LOP_Len.
                    XingDi_SCX(main_sat_pos, wx_rec_pos, cdb_rec_pos, ref_pos, Zone, mDTO * 0.000001, rDTO * 0.000001, out LOP_Value, ref LOP_Len);
                    // The buffer holds LOP_Len triples, and a negative count makes this allocation
                    // throw, which the catch reports.
                    double[] LOP_double = new double[LOP_Len * 3];
                    if (LOP_Len > 0)
                    {
                        System.Runtime.InteropServices.Marshal.Copy(LOP_Value, LOP_double, 0, LOP_double.Length);

                        // Each triple holds a latitude followed by two longitude values, and -1 in
                        // a longitude slot means that latitude has no point there.
                        for (int k = 0; k < LOP_Len; k++)
                        {
                            if (LOP_double[k * 3 + 1] != -1)
                            {
                                dts.Add(new DtoLinePoint()
                                {
                                    Lon = LOP_double[k * 3 + 1],
                                    Lat = LOP_double[k * 3],
                                });
                            }
                        }

                        // The second pass adds the other longitude slot, so all first-slot points
                        // come before any second-slot points instead of being interleaved.
                        for (int k = 0; k < LOP_Len; k++)
                        {
                            if (LOP_double[k * 3 + 2] != -1)
                            {
                                dts.Add(new DtoLinePoint()
                                {
                                    Lon = LOP_double[k * 3 + 2],
                                    Lat = LOP_double[k * 3],
                                });
                            }
                        }
                    }
                    // With no returned points, the list still serialises and the file holds an
                    // empty JSON array.
                    string dtoJSON = JsonConvert.SerializeObject(dts);
                    if (File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                    File.WriteAllText(fileName, dtoJSON);
                    Console.WriteLine("0 ");
                }
                else
                {
                    Console.WriteLine("1 参数个数错误!");
                }
            }
            catch (Exception ex)
            {
                // The exception message is quoted after the failure code 1.
                Console.WriteLine("1 \"" + ex.Message + "\"");
            }

        }
    }
}
