/*
 * Lets a LISP caller wait briefly for one keystroke. GetInput installs a MyMessageFilter and pumps
 * Windows messages in a loop. The filter records each key-down and swallows it, and the loop reads
 * the recorded key after every pump. A, D, S, W or Q is written to the LISP symbol keyPress. Any
 * recorded key, Escape, the caller's limit or five seconds ends the wait, after which the filter
 * is removed.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Runtime;
using Autodesk.AutoCAD.DatabaseServices;
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Application = System.Windows.Forms.Application;

namespace ACAD_Test
{
    public class MyCommands
    {
        /// <summary>
        /// Expects the first argument to be a real number of milliseconds. An integer or missing
        /// argument fails the unboxing cast or the index, and that failure is reported by the alert
        /// in the catch.
        /// </summary>
        [LispFunction("GetInput")]
        public static void GetInput(ResultBuffer resbuf)
        {
            // 메시지 필터를 생성합니다.
            MyMessageFilter myMessageFilter = new MyMessageFilter();
            Application.AddMessageFilter(myMessageFilter);
            try
            {
                // 타이머를 시작합니다.
                Stopwatch sw = new Stopwatch();
                sw.Reset();
                sw.Start();

                Document doc = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;

                // 입력 인수를 배열로 변환합니다.
                TypedValue[] values = resbuf.AsArray();

                // timeLimit을 double로 변환합니다.
                double timeLimit = (double)values[0].Value;

                // 시간 제한만큼 반복합니다.
                while (sw.ElapsedMilliseconds < timeLimit)
                {
                    // Caps the wait whatever the caller asks: with timeLimit 8000 the loop stops
                    // once 5000 ms have passed, while with 2000 the while condition ends it at
                    // 2000 ms.
                    if (sw.ElapsedMilliseconds / 1000.0 > 5) //5초 이상 걸리면 종료.
                    {
                        break;
                    }
                    // 대기 중인 메시지를 처리합니다.
                    Application.DoEvents();

                    // Escape 키가 눌렸는지 확인합니다.
                    if (myMessageFilter.bCanceled == true)
                    {
                        break;
                    }

                    // 눌린 키를 확인합니다.
                    switch (myMessageFilter.key)
                    {
                        case "A":
                            doc.SetLispSymbol("keyPress", new TypedValue((int)LispDataType.Text, "A"));
                            break;
                        case "D":
                            doc.SetLispSymbol("keyPress", new TypedValue((int)LispDataType.Text, "D"));
                            break;
                        case "S":
                            doc.SetLispSymbol("keyPress", new TypedValue((int)LispDataType.Text, "S"));
                            break;
                        case "W":
                            doc.SetLispSymbol("keyPress", new TypedValue((int)LispDataType.Text, "W"));
                            break;
                        case "Q":
                            doc.SetLispSymbol("keyPress", new TypedValue((int)LispDataType.Text, "Q"));
                            break;
                    }

                    // 키가 눌렸으면 종료합니다.
                    if (myMessageFilter.key != "")
                    {
                        break;
                    }
                }

                // 메시지 필터를 삭제합니다.
                Application.RemoveMessageFilter(myMessageFilter);
            }
            catch (System.Exception ex)
            {
                // 시스템 예외가 발생하면 메시지 필터를 삭제합니다.
                Application.RemoveMessageFilter(myMessageFilter);
                Autodesk.AutoCAD.ApplicationServices.Core.Application.ShowAlertDialog("System exception:\n" + ex.Message + "\n" + ex.Source + "\n" + ex.StackTrace);
            }
        }
    }
}
