/*
 * Watches incoming messages for key-down messages. It stores the pressed key's name in key, sets
 * bCanceled on Escape, and consumes those messages so they are not dispatched further.
 */
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using System.Windows.Forms;

namespace ACAD_Test
{
    public class MyMessageFilter : IMessageFilter
    {
        public const int WM_KEYDOWN = 0x100;
        public bool bCanceled = false;
        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg == WM_KEYDOWN)
            {
                // Masking with KeyCode drops the Shift, Control and Alt bits, so Shift+A still
                // yields "A".
                Keys keyCode = (Keys)(int)m.WParam & Keys.KeyCode;

                // Escape 키가 눌렸는지 확인합니다.
                if (keyCode == Keys.Escape)
                {
                    bCanceled = true;
                }

                // 눌린 키를 저장합니다.
                key = keyCode.ToString();

                // 메시지 처리를 방해합니다.
                return true;
            }
            key = "";
            return false;
        }
        public string key = "";
    }
}
