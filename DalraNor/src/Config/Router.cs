/*
 * Defines a ten-member enum with no explicit values, so the members are numbered 0 through 9 in
 * declaration order, starting with suit at 0.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using Microsoft.Office.Core;
using System.Reflection.Emit;
using DalraNor.Common;
using static System.Net.Mime.MediaTypeNames;
using DalraNor.Utils;
using System.Windows.Forms;
using MsoTriState = Microsoft.Office.Core.MsoTriState;

namespace Config
{
        /// <summary>
        /// Inserting or reordering members renumbers every later one, so integers already stored
        /// for these members would map to different members.
        /// </summary>
        public enum Router
        {
            suit,
            color,
            gradient,
            theme,
            font,
            page,
            photo,
            icon,
            shape,
            illustration,
        }
    
 }
