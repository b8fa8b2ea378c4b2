/*
 * Loads a native OpenGL library on Windows, opengl32.dll by default, and exposes a few OpenGL and
 * WGL entry points as typed delegate properties, next to a large table of GL and WGL enumeration
 * values. The constructor loads the library and binds the core group at once, looking up each
 * export by the name of its delegate type. The framebuffer, renderbuffer and
 * wglCreateContextAttribsARB group is bound separately through wglGetProcAddress by
 * LoadContextDependentFunctions, which returns usable pointers only after a caller has created a
 * context with the loaded WGL functions and made it current. A private helper hierarchy pairs each
 * property with a getter and setter, so load, check and clear can loop over both groups the same
 * way, and LoadLibPath, Dispose and the finalizer null both groups before the handle is freed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace LORVIVIO.Editor.Controls.MediaPlayer.RsMediaPlayerCore.Interop
{
    /// <summary>
    /// Provide interop access to OpenGL for use in LORVIVIO.Editor.Controls.MediaPlayer
    /// </summary>
    public class RsOpenGlInterop : IDisposable
    {
        /// <summary>
        /// These values match the OpenGL and WGL enumerants of the same names and are passed
        /// unchanged to the native entry points. They are static readonly fields, not const, so
        /// they cannot be used as switch case labels, attribute arguments or in other constant
        /// expressions; compare them with if statements. The three buffer bits are flags for
        /// glClear and the glBlitFramebuffer mask and combine with |; for example color plus depth
        /// is 0x4000 | 0x0100 = 0x4100.
        /// </summary>
        public static readonly uint GL_DEPTH_BUFFER_BIT = 0x00000100;
        public static readonly uint GL_STENCIL_BUFFER_BIT = 0x00000400;
        public static readonly uint GL_COLOR_BUFFER_BIT = 0x00004000;
        /// <summary>
        /// GL_FALSE, GL_ZERO, GL_NONE and GL_NO_ERROR all equal 0, and GL_TRUE and GL_ONE both
        /// equal 1, so code that reads one of these values back from GL cannot tell which name was
        /// meant.
        /// </summary>
        public static readonly uint GL_FALSE = 0;
        public static readonly uint GL_TRUE = 1;
        /// <summary>
        /// Primitive modes for draw calls, numbered in a row from 0 (points) to 7 (quads).
        /// </summary>
        public static readonly uint GL_POINTS = 0x0000;
        public static readonly uint GL_LINES = 0x0001;
        public static readonly uint GL_LINE_LOOP = 0x0002;
        public static readonly uint GL_LINE_STRIP = 0x0003;
        public static readonly uint GL_TRIANGLES = 0x0004;
        public static readonly uint GL_TRIANGLE_STRIP = 0x0005;
        public static readonly uint GL_TRIANGLE_FAN = 0x0006;
        public static readonly uint GL_QUADS = 0x0007;
        /// <summary>
        /// Comparison functions used for depth, stencil and texture compare state, numbered in a
        /// row from 0x0200 (never) to 0x0207 (always).
        /// </summary>
        public static readonly uint GL_NEVER = 0x0200;
        public static readonly uint GL_LESS = 0x0201;
        public static readonly uint GL_EQUAL = 0x0202;
        public static readonly uint GL_LEQUAL = 0x0203;
        public static readonly uint GL_GREATER = 0x0204;
        public static readonly uint GL_NOTEQUAL = 0x0205;
        public static readonly uint GL_GEQUAL = 0x0206;
        public static readonly uint GL_ALWAYS = 0x0207;
        public static readonly uint GL_ZERO = 0;
        public static readonly uint GL_ONE = 1;
        /// <summary>
        /// Blend factor enumerants for the source and destination terms of blending; the
        /// constant-color factors appear further down with the blend equation values.
        /// </summary>
        public static readonly uint GL_SRC_COLOR = 0x0300;
        public static readonly uint GL_ONE_MINUS_SRC_COLOR = 0x0301;
        public static readonly uint GL_SRC_ALPHA = 0x0302;
        public static readonly uint GL_ONE_MINUS_SRC_ALPHA = 0x0303;
        public static readonly uint GL_DST_ALPHA = 0x0304;
        public static readonly uint GL_ONE_MINUS_DST_ALPHA = 0x0305;
        public static readonly uint GL_DST_COLOR = 0x0306;
        public static readonly uint GL_ONE_MINUS_DST_COLOR = 0x0307;
        public static readonly uint GL_SRC_ALPHA_SATURATE = 0x0308;
        public static readonly uint GL_NONE = 0;
        /// <summary>
        /// Color buffer selectors; GL_BACK or GL_FRONT are the usual arguments to the glReadBuffer
        /// delegate, which picks the buffer that later glReadPixels calls read from when the
        /// default framebuffer is bound.
        /// </summary>
        public static readonly uint GL_FRONT_LEFT = 0x0400;
        public static readonly uint GL_FRONT_RIGHT = 0x0401;
        public static readonly uint GL_BACK_LEFT = 0x0402;
        public static readonly uint GL_BACK_RIGHT = 0x0403;
        public static readonly uint GL_FRONT = 0x0404;
        public static readonly uint GL_BACK = 0x0405;
        public static readonly uint GL_LEFT = 0x0406;
        public static readonly uint GL_RIGHT = 0x0407;
        public static readonly uint GL_FRONT_AND_BACK = 0x0408;
        /// <summary>
        /// Error codes returned by glGetError. GL_STACK_OVERFLOW and GL_STACK_UNDERFLOW (0x0503,
        /// 0x0504) appear further down among the data types, and GL_INVALID_FRAMEBUFFER_OPERATION
        /// (0x0506) appears among the framebuffer values; together they fill the 0x0500 to 0x0506
        /// range.
        /// </summary>
        public static readonly uint GL_NO_ERROR = 0;
        public static readonly uint GL_INVALID_ENUM = 0x0500;
        public static readonly uint GL_INVALID_VALUE = 0x0501;
        public static readonly uint GL_INVALID_OPERATION = 0x0502;
        public static readonly uint GL_OUT_OF_MEMORY = 0x0505;
        public static readonly uint GL_CW = 0x0900;
        public static readonly uint GL_CCW = 0x0901;
        /// <summary>
        /// State names for glGet-style queries and enable flags such as GL_DEPTH_TEST, GL_BLEND and
        /// GL_SCISSOR_TEST.
        /// </summary>
        public static readonly uint GL_POINT_SIZE = 0x0B11;
        public static readonly uint GL_POINT_SIZE_RANGE = 0x0B12;
        public static readonly uint GL_POINT_SIZE_GRANULARITY = 0x0B13;
        public static readonly uint GL_LINE_SMOOTH = 0x0B20;
        public static readonly uint GL_LINE_WIDTH = 0x0B21;
        public static readonly uint GL_LINE_WIDTH_RANGE = 0x0B22;
        public static readonly uint GL_LINE_WIDTH_GRANULARITY = 0x0B23;
        public static readonly uint GL_POLYGON_MODE = 0x0B40;
        public static readonly uint GL_POLYGON_SMOOTH = 0x0B41;
        public static readonly uint GL_CULL_FACE = 0x0B44;
        public static readonly uint GL_CULL_FACE_MODE = 0x0B45;
        public static readonly uint GL_FRONT_FACE = 0x0B46;
        public static readonly uint GL_DEPTH_RANGE = 0x0B70;
        public static readonly uint GL_DEPTH_TEST = 0x0B71;
        public static readonly uint GL_DEPTH_WRITEMASK = 0x0B72;
        public static readonly uint GL_DEPTH_CLEAR_VALUE = 0x0B73;
        public static readonly uint GL_DEPTH_FUNC = 0x0B74;
        public static readonly uint GL_STENCIL_TEST = 0x0B90;
        public static readonly uint GL_STENCIL_CLEAR_VALUE = 0x0B91;
        public static readonly uint GL_STENCIL_FUNC = 0x0B92;
        public static readonly uint GL_STENCIL_VALUE_MASK = 0x0B93;
        public static readonly uint GL_STENCIL_FAIL = 0x0B94;
        public static readonly uint GL_STENCIL_PASS_DEPTH_FAIL = 0x0B95;
        public static readonly uint GL_STENCIL_PASS_DEPTH_PASS = 0x0B96;
        public static readonly uint GL_STENCIL_REF = 0x0B97;
        public static readonly uint GL_STENCIL_WRITEMASK = 0x0B98;
        public static readonly uint GL_VIEWPORT = 0x0BA2;
        public static readonly uint GL_DITHER = 0x0BD0;
        public static readonly uint GL_BLEND_DST = 0x0BE0;
        public static readonly uint GL_BLEND_SRC = 0x0BE1;
        public static readonly uint GL_BLEND = 0x0BE2;
        public static readonly uint GL_LOGIC_OP_MODE = 0x0BF0;
        public static readonly uint GL_DRAW_BUFFER = 0x0C01;
        public static readonly uint GL_READ_BUFFER = 0x0C02;
        public static readonly uint GL_SCISSOR_BOX = 0x0C10;
        public static readonly uint GL_SCISSOR_TEST = 0x0C11;
        public static readonly uint GL_COLOR_CLEAR_VALUE = 0x0C22;
        public static readonly uint GL_COLOR_WRITEMASK = 0x0C23;
        public static readonly uint GL_DOUBLEBUFFER = 0x0C32;
        public static readonly uint GL_STEREO = 0x0C33;
        public static readonly uint GL_LINE_SMOOTH_HINT = 0x0C52;
        public static readonly uint GL_POLYGON_SMOOTH_HINT = 0x0C53;
        /// <summary>
        /// Pixel store parameters. The pack group controls how glReadPixels lays out rows in client
        /// memory. With the default GL_PACK_ALIGNMENT of 4, a one-pixel-wide GL_RGB and
        /// GL_UNSIGNED_BYTE row uses 3 bytes but takes 4, so destination buffers must allow for
        /// that padding.
        /// </summary>
        public static readonly uint GL_UNPACK_SWAP_BYTES = 0x0CF0;
        public static readonly uint GL_UNPACK_LSB_FIRST = 0x0CF1;
        public static readonly uint GL_UNPACK_ROW_LENGTH = 0x0CF2;
        public static readonly uint GL_UNPACK_SKIP_ROWS = 0x0CF3;
        public static readonly uint GL_UNPACK_SKIP_PIXELS = 0x0CF4;
        public static readonly uint GL_UNPACK_ALIGNMENT = 0x0CF5;
        public static readonly uint GL_PACK_SWAP_BYTES = 0x0D00;
        public static readonly uint GL_PACK_LSB_FIRST = 0x0D01;
        public static readonly uint GL_PACK_ROW_LENGTH = 0x0D02;
        public static readonly uint GL_PACK_SKIP_ROWS = 0x0D03;
        public static readonly uint GL_PACK_SKIP_PIXELS = 0x0D04;
        public static readonly uint GL_PACK_ALIGNMENT = 0x0D05;
        public static readonly uint GL_MAX_TEXTURE_SIZE = 0x0D33;
        public static readonly uint GL_MAX_VIEWPORT_DIMS = 0x0D3A;
        public static readonly uint GL_SUBPIXEL_BITS = 0x0D50;
        public static readonly uint GL_TEXTURE_1D = 0x0DE0;
        public static readonly uint GL_TEXTURE_2D = 0x0DE1;
        /// <summary>
        /// Texture level and parameter query names.
        /// </summary>
        public static readonly uint GL_TEXTURE_WIDTH = 0x1000;
        public static readonly uint GL_TEXTURE_HEIGHT = 0x1001;
        public static readonly uint GL_TEXTURE_BORDER_COLOR = 0x1004;
        /// <summary>
        /// Hint modes used with the hint targets such as GL_LINE_SMOOTH_HINT.
        /// </summary>
        public static readonly uint GL_DONT_CARE = 0x1100;
        public static readonly uint GL_FASTEST = 0x1101;
        public static readonly uint GL_NICEST = 0x1102;
        /// <summary>
        /// Component data types, numbered in a row from 0x1400 to 0x1406, used as the type argument
        /// of glReadPixels. GL_UNSIGNED_BYTE with GL_BGRA or GL_RGBA gives 4 bytes per pixel.
        /// </summary>
        public static readonly uint GL_BYTE = 0x1400;
        public static readonly uint GL_UNSIGNED_BYTE = 0x1401;
        public static readonly uint GL_SHORT = 0x1402;
        public static readonly uint GL_UNSIGNED_SHORT = 0x1403;
        public static readonly uint GL_INT = 0x1404;
        public static readonly uint GL_UNSIGNED_INT = 0x1405;
        public static readonly uint GL_FLOAT = 0x1406;
        public static readonly uint GL_STACK_OVERFLOW = 0x0503;
        public static readonly uint GL_STACK_UNDERFLOW = 0x0504;
        /// <summary>
        /// Logic operation modes, numbered in a row from 0x1500 (clear) to 0x150F (set).
        /// </summary>
        public static readonly uint GL_CLEAR = 0x1500;
        public static readonly uint GL_AND = 0x1501;
        public static readonly uint GL_AND_REVERSE = 0x1502;
        public static readonly uint GL_COPY = 0x1503;
        public static readonly uint GL_AND_INVERTED = 0x1504;
        public static readonly uint GL_NOOP = 0x1505;
        public static readonly uint GL_XOR = 0x1506;
        public static readonly uint GL_OR = 0x1507;
        public static readonly uint GL_NOR = 0x1508;
        public static readonly uint GL_EQUIV = 0x1509;
        public static readonly uint GL_INVERT = 0x150A;
        public static readonly uint GL_OR_REVERSE = 0x150B;
        public static readonly uint GL_COPY_INVERTED = 0x150C;
        public static readonly uint GL_OR_INVERTED = 0x150D;
        public static readonly uint GL_NAND = 0x150E;
        public static readonly uint GL_SET = 0x150F;
        public static readonly uint GL_TEXTURE = 0x1702;
        /// <summary>
        /// Buffer kinds used when copying or clearing individual buffers.
        /// </summary>
        public static readonly uint GL_COLOR = 0x1800;
        public static readonly uint GL_DEPTH = 0x1801;
        public static readonly uint GL_STENCIL = 0x1802;
        /// <summary>
        /// Pixel formats for the format argument of glReadPixels and texture uploads;
        /// GL_DEPTH_COMPONENT and GL_STENCIL_INDEX read depth and stencil values instead of color.
        /// </summary>
        public static readonly uint GL_STENCIL_INDEX = 0x1901;
        public static readonly uint GL_DEPTH_COMPONENT = 0x1902;
        public static readonly uint GL_RED = 0x1903;
        public static readonly uint GL_GREEN = 0x1904;
        public static readonly uint GL_BLUE = 0x1905;
        public static readonly uint GL_ALPHA = 0x1906;
        public static readonly uint GL_RGB = 0x1907;
        public static readonly uint GL_RGBA = 0x1908;
        public static readonly uint GL_POINT = 0x1B00;
        public static readonly uint GL_LINE = 0x1B01;
        public static readonly uint GL_FILL = 0x1B02;
        public static readonly uint GL_KEEP = 0x1E00;
        public static readonly uint GL_REPLACE = 0x1E01;
        public static readonly uint GL_INCR = 0x1E02;
        public static readonly uint GL_DECR = 0x1E03;
        /// <summary>
        /// Names accepted by glGetString; the returned pointer is a native string, see the
        /// glGetString prototype.
        /// </summary>
        public static readonly uint GL_VENDOR = 0x1F00;
        public static readonly uint GL_RENDERER = 0x1F01;
        public static readonly uint GL_VERSION = 0x1F02;
        public static readonly uint GL_EXTENSIONS = 0x1F03;
        /// <summary>
        /// Texture filter modes. GL_NEAREST and GL_LINEAR are also the only filters
        /// glBlitFramebuffer accepts, and blits that include depth or stencil bits require
        /// GL_NEAREST.
        /// </summary>
        public static readonly uint GL_NEAREST = 0x2600;
        public static readonly uint GL_LINEAR = 0x2601;
        public static readonly uint GL_NEAREST_MIPMAP_NEAREST = 0x2700;
        public static readonly uint GL_LINEAR_MIPMAP_NEAREST = 0x2701;
        public static readonly uint GL_NEAREST_MIPMAP_LINEAR = 0x2702;
        public static readonly uint GL_LINEAR_MIPMAP_LINEAR = 0x2703;
        /// <summary>
        /// Texture parameter names and wrap modes.
        /// </summary>
        public static readonly uint GL_TEXTURE_MAG_FILTER = 0x2800;
        public static readonly uint GL_TEXTURE_MIN_FILTER = 0x2801;
        public static readonly uint GL_TEXTURE_WRAP_S = 0x2802;
        public static readonly uint GL_TEXTURE_WRAP_T = 0x2803;
        public static readonly uint GL_REPEAT = 0x2901;
        /// <summary>
        /// Packed pixel types where one integer holds all components; the _REV variants store the
        /// components in reverse order within that integer.
        /// </summary>
        public static readonly uint GL_UNSIGNED_BYTE_3_3_2 = 0x8032;
        public static readonly uint GL_UNSIGNED_SHORT_4_4_4_4 = 0x8033;
        public static readonly uint GL_UNSIGNED_SHORT_5_5_5_1 = 0x8034;
        public static readonly uint GL_UNSIGNED_INT_8_8_8_8 = 0x8035;
        public static readonly uint GL_UNSIGNED_INT_10_10_10_2 = 0x8036;
        public static readonly uint GL_TEXTURE_BINDING_3D = 0x806A;
        public static readonly uint GL_PACK_SKIP_IMAGES = 0x806B;
        public static readonly uint GL_PACK_IMAGE_HEIGHT = 0x806C;
        public static readonly uint GL_UNPACK_SKIP_IMAGES = 0x806D;
        public static readonly uint GL_UNPACK_IMAGE_HEIGHT = 0x806E;
        public static readonly uint GL_TEXTURE_3D = 0x806F;
        public static readonly uint GL_PROXY_TEXTURE_3D = 0x8070;
        public static readonly uint GL_TEXTURE_DEPTH = 0x8071;
        public static readonly uint GL_TEXTURE_WRAP_R = 0x8072;
        public static readonly uint GL_MAX_3D_TEXTURE_SIZE = 0x8073;
        public static readonly uint GL_UNSIGNED_BYTE_2_3_3_REV = 0x8362;
        public static readonly uint GL_UNSIGNED_SHORT_5_6_5 = 0x8363;
        public static readonly uint GL_UNSIGNED_SHORT_5_6_5_REV = 0x8364;
        public static readonly uint GL_UNSIGNED_SHORT_4_4_4_4_REV = 0x8365;
        public static readonly uint GL_UNSIGNED_SHORT_1_5_5_5_REV = 0x8366;
        public static readonly uint GL_UNSIGNED_INT_8_8_8_8_REV = 0x8367;
        public static readonly uint GL_UNSIGNED_INT_2_10_10_10_REV = 0x8368;
        /// <summary>
        /// Blue-first channel orders, often used with GL_UNSIGNED_BYTE or
        /// GL_UNSIGNED_INT_8_8_8_8_REV when reading pixels into buffers laid out as BGRA.
        /// </summary>
        public static readonly uint GL_BGR = 0x80E0;
        public static readonly uint GL_BGRA = 0x80E1;
        public static readonly uint GL_MAX_ELEMENTS_VERTICES = 0x80E8;
        public static readonly uint GL_MAX_ELEMENTS_INDICES = 0x80E9;
        /// <summary>
        /// Texture wrap and level-of-detail parameters.
        /// </summary>
        public static readonly uint GL_CLAMP_TO_EDGE = 0x812F;
        public static readonly uint GL_TEXTURE_MIN_LOD = 0x813A;
        public static readonly uint GL_TEXTURE_MAX_LOD = 0x813B;
        public static readonly uint GL_TEXTURE_BASE_LEVEL = 0x813C;
        public static readonly uint GL_TEXTURE_MAX_LEVEL = 0x813D;
        /// <summary>
        /// These four names share their values with GL_POINT_SIZE_RANGE, GL_POINT_SIZE_GRANULARITY,
        /// GL_LINE_WIDTH_RANGE and GL_LINE_WIDTH_GRANULARITY (0x0B12, 0x0B13, 0x0B22, 0x0B23); they
        /// are aliases, not separate state.
        /// </summary>
        public static readonly uint GL_SMOOTH_POINT_SIZE_RANGE = 0x0B12;
        public static readonly uint GL_SMOOTH_POINT_SIZE_GRANULARITY = 0x0B13;
        public static readonly uint GL_SMOOTH_LINE_WIDTH_RANGE = 0x0B22;
        public static readonly uint GL_SMOOTH_LINE_WIDTH_GRANULARITY = 0x0B23;
        public static readonly uint GL_ALIASED_LINE_WIDTH_RANGE = 0x846E;
        public static readonly uint GL_RESCALE_NORMAL = 0x803A;
        public static readonly uint GL_LIGHT_MODEL_COLOR_CONTROL = 0x81F8;
        public static readonly uint GL_SINGLE_COLOR = 0x81F9;
        public static readonly uint GL_SEPARATE_SPECULAR_COLOR = 0x81FA;
        public static readonly uint GL_ALIASED_POINT_SIZE_RANGE = 0x846D;
        /// <summary>
        /// Texture units are numbered in a row, so unit n is GL_TEXTURE0 + n; for example 0x84C0 +
        /// 5 = 0x84C5, which is GL_TEXTURE5. The list covers units 0 to 31.
        /// </summary>
        public static readonly uint GL_TEXTURE0 = 0x84C0;
        public static readonly uint GL_TEXTURE1 = 0x84C1;
        public static readonly uint GL_TEXTURE2 = 0x84C2;
        public static readonly uint GL_TEXTURE3 = 0x84C3;
        public static readonly uint GL_TEXTURE4 = 0x84C4;
        public static readonly uint GL_TEXTURE5 = 0x84C5;
        public static readonly uint GL_TEXTURE6 = 0x84C6;
        public static readonly uint GL_TEXTURE7 = 0x84C7;
        public static readonly uint GL_TEXTURE8 = 0x84C8;
        public static readonly uint GL_TEXTURE9 = 0x84C9;
        public static readonly uint GL_TEXTURE10 = 0x84CA;
        public static readonly uint GL_TEXTURE11 = 0x84CB;
        public static readonly uint GL_TEXTURE12 = 0x84CC;
        public static readonly uint GL_TEXTURE13 = 0x84CD;
        public static readonly uint GL_TEXTURE14 = 0x84CE;
        public static readonly uint GL_TEXTURE15 = 0x84CF;
        public static readonly uint GL_TEXTURE16 = 0x84D0;
        public static readonly uint GL_TEXTURE17 = 0x84D1;
        public static readonly uint GL_TEXTURE18 = 0x84D2;
        public static readonly uint GL_TEXTURE19 = 0x84D3;
        public static readonly uint GL_TEXTURE20 = 0x84D4;
        public static readonly uint GL_TEXTURE21 = 0x84D5;
        public static readonly uint GL_TEXTURE22 = 0x84D6;
        public static readonly uint GL_TEXTURE23 = 0x84D7;
        public static readonly uint GL_TEXTURE24 = 0x84D8;
        public static readonly uint GL_TEXTURE25 = 0x84D9;
        public static readonly uint GL_TEXTURE26 = 0x84DA;
        public static readonly uint GL_TEXTURE27 = 0x84DB;
        public static readonly uint GL_TEXTURE28 = 0x84DC;
        public static readonly uint GL_TEXTURE29 = 0x84DD;
        public static readonly uint GL_TEXTURE30 = 0x84DE;
        public static readonly uint GL_TEXTURE31 = 0x84DF;
        public static readonly uint GL_ACTIVE_TEXTURE = 0x84E0;
        /// <summary>
        /// Multisample state names; GL_MULTISAMPLE_BIT further down is a bit flag of a different
        /// kind, not one of these enumerants.
        /// </summary>
        public static readonly uint GL_MULTISAMPLE = 0x809D;
        public static readonly uint GL_SAMPLE_ALPHA_TO_COVERAGE = 0x809E;
        public static readonly uint GL_SAMPLE_ALPHA_TO_ONE = 0x809F;
        public static readonly uint GL_SAMPLE_COVERAGE = 0x80A0;
        public static readonly uint GL_SAMPLE_BUFFERS = 0x80A8;
        public static readonly uint GL_SAMPLES = 0x80A9;
        public static readonly uint GL_SAMPLE_COVERAGE_VALUE = 0x80AA;
        public static readonly uint GL_SAMPLE_COVERAGE_INVERT = 0x80AB;
        /// <summary>
        /// Cube map targets; the six face targets are numbered in a row from 0x8515, in the order
        /// +X, -X, +Y, -Y, +Z, -Z.
        /// </summary>
        public static readonly uint GL_TEXTURE_CUBE_MAP = 0x8513;
        public static readonly uint GL_TEXTURE_BINDING_CUBE_MAP = 0x8514;
        public static readonly uint GL_TEXTURE_CUBE_MAP_POSITIVE_X = 0x8515;
        public static readonly uint GL_TEXTURE_CUBE_MAP_NEGATIVE_X = 0x8516;
        public static readonly uint GL_TEXTURE_CUBE_MAP_POSITIVE_Y = 0x8517;
        public static readonly uint GL_TEXTURE_CUBE_MAP_NEGATIVE_Y = 0x8518;
        public static readonly uint GL_TEXTURE_CUBE_MAP_POSITIVE_Z = 0x8519;
        public static readonly uint GL_TEXTURE_CUBE_MAP_NEGATIVE_Z = 0x851A;
        public static readonly uint GL_PROXY_TEXTURE_CUBE_MAP = 0x851B;
        public static readonly uint GL_MAX_CUBE_MAP_TEXTURE_SIZE = 0x851C;
        /// <summary>
        /// Compressed internal formats and the queries about them.
        /// </summary>
        public static readonly uint GL_COMPRESSED_RGB = 0x84ED;
        public static readonly uint GL_COMPRESSED_RGBA = 0x84EE;
        public static readonly uint GL_TEXTURE_COMPRESSION_HINT = 0x84EF;
        public static readonly uint GL_TEXTURE_COMPRESSED_IMAGE_SIZE = 0x86A0;
        public static readonly uint GL_TEXTURE_COMPRESSED = 0x86A1;
        public static readonly uint GL_NUM_COMPRESSED_TEXTURE_FORMATS = 0x86A2;
        public static readonly uint GL_COMPRESSED_TEXTURE_FORMATS = 0x86A3;
        public static readonly uint GL_CLAMP_TO_BORDER = 0x812D;
        public static readonly uint GL_CLIENT_ACTIVE_TEXTURE = 0x84E1;
        public static readonly uint GL_MAX_TEXTURE_UNITS = 0x84E2;
        public static readonly uint GL_TRANSPOSE_MODELVIEW_MATRIX = 0x84E3;
        public static readonly uint GL_TRANSPOSE_PROJECTION_MATRIX = 0x84E4;
        public static readonly uint GL_TRANSPOSE_TEXTURE_MATRIX = 0x84E5;
        public static readonly uint GL_TRANSPOSE_COLOR_MATRIX = 0x84E6;
        public static readonly uint GL_MULTISAMPLE_BIT = 0x20000000;
        public static readonly uint GL_NORMAL_MAP = 0x8511;
        public static readonly uint GL_REFLECTION_MAP = 0x8512;
        public static readonly uint GL_COMPRESSED_ALPHA = 0x84E9;
        public static readonly uint GL_COMPRESSED_LUMINANCE = 0x84EA;
        public static readonly uint GL_COMPRESSED_LUMINANCE_ALPHA = 0x84EB;
        public static readonly uint GL_COMPRESSED_INTENSITY = 0x84EC;
        /// <summary>
        /// Texture environment combiner names and operands; the GL_SRCn_ names further down are
        /// aliases of the GL_SOURCEn_ names here.
        /// </summary>
        public static readonly uint GL_COMBINE = 0x8570;
        public static readonly uint GL_COMBINE_RGB = 0x8571;
        public static readonly uint GL_COMBINE_ALPHA = 0x8572;
        public static readonly uint GL_SOURCE0_RGB = 0x8580;
        public static readonly uint GL_SOURCE1_RGB = 0x8581;
        public static readonly uint GL_SOURCE2_RGB = 0x8582;
        public static readonly uint GL_SOURCE0_ALPHA = 0x8588;
        public static readonly uint GL_SOURCE1_ALPHA = 0x8589;
        public static readonly uint GL_SOURCE2_ALPHA = 0x858A;
        public static readonly uint GL_OPERAND0_RGB = 0x8590;
        public static readonly uint GL_OPERAND1_RGB = 0x8591;
        public static readonly uint GL_OPERAND2_RGB = 0x8592;
        public static readonly uint GL_OPERAND0_ALPHA = 0x8598;
        public static readonly uint GL_OPERAND1_ALPHA = 0x8599;
        public static readonly uint GL_OPERAND2_ALPHA = 0x859A;
        public static readonly uint GL_RGB_SCALE = 0x8573;
        public static readonly uint GL_ADD_SIGNED = 0x8574;
        public static readonly uint GL_INTERPOLATE = 0x8575;
        public static readonly uint GL_SUBTRACT = 0x84E7;
        public static readonly uint GL_CONSTANT = 0x8576;
        public static readonly uint GL_PRIMARY_COLOR = 0x8577;
        public static readonly uint GL_PREVIOUS = 0x8578;
        public static readonly uint GL_DOT3_RGB = 0x86AE;
        public static readonly uint GL_DOT3_RGBA = 0x86AF;
        /// <summary>
        /// Separate blend factor state for the RGB and alpha parts.
        /// </summary>
        public static readonly uint GL_BLEND_DST_RGB = 0x80C8;
        public static readonly uint GL_BLEND_SRC_RGB = 0x80C9;
        public static readonly uint GL_BLEND_DST_ALPHA = 0x80CA;
        public static readonly uint GL_BLEND_SRC_ALPHA = 0x80CB;
        public static readonly uint GL_POINT_FADE_THRESHOLD_SIZE = 0x8128;
        public static readonly uint GL_DEPTH_COMPONENT16 = 0x81A5;
        public static readonly uint GL_DEPTH_COMPONENT24 = 0x81A6;
        public static readonly uint GL_DEPTH_COMPONENT32 = 0x81A7;
        public static readonly uint GL_MIRRORED_REPEAT = 0x8370;
        public static readonly uint GL_MAX_TEXTURE_LOD_BIAS = 0x84FD;
        public static readonly uint GL_TEXTURE_LOD_BIAS = 0x8501;
        public static readonly uint GL_INCR_WRAP = 0x8507;
        public static readonly uint GL_DECR_WRAP = 0x8508;
        public static readonly uint GL_TEXTURE_DEPTH_SIZE = 0x884A;
        public static readonly uint GL_TEXTURE_COMPARE_MODE = 0x884C;
        public static readonly uint GL_TEXTURE_COMPARE_FUNC = 0x884D;
        /// <summary>
        /// Blend color and blend equation values; GL_FUNC_ADD, GL_MIN, GL_MAX and the subtract
        /// modes choose how source and destination terms are combined.
        /// </summary>
        public static readonly uint GL_BLEND_COLOR = 0x8005;
        public static readonly uint GL_BLEND_EQUATION = 0x8009;
        public static readonly uint GL_CONSTANT_COLOR = 0x8001;
        public static readonly uint GL_ONE_MINUS_CONSTANT_COLOR = 0x8002;
        public static readonly uint GL_CONSTANT_ALPHA = 0x8003;
        public static readonly uint GL_ONE_MINUS_CONSTANT_ALPHA = 0x8004;
        public static readonly uint GL_FUNC_ADD = 0x8006;
        public static readonly uint GL_FUNC_REVERSE_SUBTRACT = 0x800B;
        public static readonly uint GL_FUNC_SUBTRACT = 0x800A;
        public static readonly uint GL_MIN = 0x8007;
        public static readonly uint GL_MAX = 0x8008;
        /// <summary>
        /// Buffer object parameters, targets, access modes and usage hints; usage hints follow the
        /// pattern stream, static, dynamic times draw, read, copy.
        /// </summary>
        public static readonly uint GL_BUFFER_SIZE = 0x8764;
        public static readonly uint GL_BUFFER_USAGE = 0x8765;
        public static readonly uint GL_QUERY_COUNTER_BITS = 0x8864;
        public static readonly uint GL_CURRENT_QUERY = 0x8865;
        public static readonly uint GL_QUERY_RESULT = 0x8866;
        public static readonly uint GL_QUERY_RESULT_AVAILABLE = 0x8867;
        public static readonly uint GL_ARRAY_BUFFER = 0x8892;
        public static readonly uint GL_ELEMENT_ARRAY_BUFFER = 0x8893;
        public static readonly uint GL_ARRAY_BUFFER_BINDING = 0x8894;
        public static readonly uint GL_ELEMENT_ARRAY_BUFFER_BINDING = 0x8895;
        public static readonly uint GL_VERTEX_ATTRIB_ARRAY_BUFFER_BINDING = 0x889F;
        public static readonly uint GL_READ_ONLY = 0x88B8;
        public static readonly uint GL_WRITE_ONLY = 0x88B9;
        public static readonly uint GL_READ_WRITE = 0x88BA;
        public static readonly uint GL_BUFFER_ACCESS = 0x88BB;
        public static readonly uint GL_BUFFER_MAPPED = 0x88BC;
        public static readonly uint GL_BUFFER_MAP_POINTER = 0x88BD;
        public static readonly uint GL_STREAM_DRAW = 0x88E0;
        public static readonly uint GL_STREAM_READ = 0x88E1;
        public static readonly uint GL_STREAM_COPY = 0x88E2;
        public static readonly uint GL_STATIC_DRAW = 0x88E4;
        public static readonly uint GL_STATIC_READ = 0x88E5;
        public static readonly uint GL_STATIC_COPY = 0x88E6;
        public static readonly uint GL_DYNAMIC_DRAW = 0x88E8;
        public static readonly uint GL_DYNAMIC_READ = 0x88E9;
        public static readonly uint GL_DYNAMIC_COPY = 0x88EA;
        /// <summary>
        /// Occlusion query target counting samples that pass the depth test.
        /// </summary>
        public static readonly uint GL_SAMPLES_PASSED = 0x8914;
        /// <summary>
        /// GL_SRC1_ALPHA has the same value as GL_SOURCE1_ALPHA (0x8589).
        /// </summary>
        public static readonly uint GL_SRC1_ALPHA = 0x8589;
        /// <summary>
        /// Per-array buffer binding queries of the fixed-function vertex arrays.
        /// </summary>
        public static readonly uint GL_VERTEX_ARRAY_BUFFER_BINDING = 0x8896;
        public static readonly uint GL_NORMAL_ARRAY_BUFFER_BINDING = 0x8897;
        public static readonly uint GL_COLOR_ARRAY_BUFFER_BINDING = 0x8898;
        public static readonly uint GL_INDEX_ARRAY_BUFFER_BINDING = 0x8899;
        public static readonly uint GL_TEXTURE_COORD_ARRAY_BUFFER_BINDING = 0x889A;
        public static readonly uint GL_EDGE_FLAG_ARRAY_BUFFER_BINDING = 0x889B;
        public static readonly uint GL_SECONDARY_COLOR_ARRAY_BUFFER_BINDING = 0x889C;
        public static readonly uint GL_FOG_COORDINATE_ARRAY_BUFFER_BINDING = 0x889D;
        public static readonly uint GL_WEIGHT_ARRAY_BUFFER_BINDING = 0x889E;
        public static readonly uint GL_FOG_COORD_SRC = 0x8450;
        public static readonly uint GL_FOG_COORD = 0x8451;
        public static readonly uint GL_CURRENT_FOG_COORD = 0x8453;
        public static readonly uint GL_FOG_COORD_ARRAY_TYPE = 0x8454;
        public static readonly uint GL_FOG_COORD_ARRAY_STRIDE = 0x8455;
        public static readonly uint GL_FOG_COORD_ARRAY_POINTER = 0x8456;
        public static readonly uint GL_FOG_COORD_ARRAY = 0x8457;
        /// <summary>
        /// Same value as GL_FOG_COORDINATE_ARRAY_BUFFER_BINDING above (0x889D).
        /// </summary>
        public static readonly uint GL_FOG_COORD_ARRAY_BUFFER_BINDING = 0x889D;
        /// <summary>
        /// Aliases of GL_SOURCE0_RGB through GL_SOURCE2_ALPHA; the values are identical.
        /// </summary>
        public static readonly uint GL_SRC0_RGB = 0x8580;
        public static readonly uint GL_SRC1_RGB = 0x8581;
        public static readonly uint GL_SRC2_RGB = 0x8582;
        public static readonly uint GL_SRC0_ALPHA = 0x8588;
        public static readonly uint GL_SRC2_ALPHA = 0x858A;
        /// <summary>
        /// Same value as GL_BLEND_EQUATION (0x8009).
        /// </summary>
        public static readonly uint GL_BLEND_EQUATION_RGB = 0x8009;
        /// <summary>
        /// Vertex attribute array query names.
        /// </summary>
        public static readonly uint GL_VERTEX_ATTRIB_ARRAY_ENABLED = 0x8622;
        public static readonly uint GL_VERTEX_ATTRIB_ARRAY_SIZE = 0x8623;
        public static readonly uint GL_VERTEX_ATTRIB_ARRAY_STRIDE = 0x8624;
        public static readonly uint GL_VERTEX_ATTRIB_ARRAY_TYPE = 0x8625;
        public static readonly uint GL_CURRENT_VERTEX_ATTRIB = 0x8626;
        public static readonly uint GL_VERTEX_PROGRAM_POINT_SIZE = 0x8642;
        public static readonly uint GL_VERTEX_ATTRIB_ARRAY_POINTER = 0x8645;
        /// <summary>
        /// Back-face stencil state, paired with the front-face GL_STENCIL_ values above.
        /// </summary>
        public static readonly uint GL_STENCIL_BACK_FUNC = 0x8800;
        public static readonly uint GL_STENCIL_BACK_FAIL = 0x8801;
        public static readonly uint GL_STENCIL_BACK_PASS_DEPTH_FAIL = 0x8802;
        public static readonly uint GL_STENCIL_BACK_PASS_DEPTH_PASS = 0x8803;
        public static readonly uint GL_MAX_DRAW_BUFFERS = 0x8824;
        /// <summary>
        /// Draw buffer slots are numbered in a row, so slot n is GL_DRAW_BUFFER0 + n, from 0x8825
        /// to 0x8834 for slots 0 to 15.
        /// </summary>
        public static readonly uint GL_DRAW_BUFFER0 = 0x8825;
        public static readonly uint GL_DRAW_BUFFER1 = 0x8826;
        public static readonly uint GL_DRAW_BUFFER2 = 0x8827;
        public static readonly uint GL_DRAW_BUFFER3 = 0x8828;
        public static readonly uint GL_DRAW_BUFFER4 = 0x8829;
        public static readonly uint GL_DRAW_BUFFER5 = 0x882A;
        public static readonly uint GL_DRAW_BUFFER6 = 0x882B;
        public static readonly uint GL_DRAW_BUFFER7 = 0x882C;
        public static readonly uint GL_DRAW_BUFFER8 = 0x882D;
        public static readonly uint GL_DRAW_BUFFER9 = 0x882E;
        public static readonly uint GL_DRAW_BUFFER10 = 0x882F;
        public static readonly uint GL_DRAW_BUFFER11 = 0x8830;
        public static readonly uint GL_DRAW_BUFFER12 = 0x8831;
        public static readonly uint GL_DRAW_BUFFER13 = 0x8832;
        public static readonly uint GL_DRAW_BUFFER14 = 0x8833;
        public static readonly uint GL_DRAW_BUFFER15 = 0x8834;
        public static readonly uint GL_BLEND_EQUATION_ALPHA = 0x883D;
        public static readonly uint GL_MAX_VERTEX_ATTRIBS = 0x8869;
        public static readonly uint GL_VERTEX_ATTRIB_ARRAY_NORMALIZED = 0x886A;
        public static readonly uint GL_MAX_TEXTURE_IMAGE_UNITS = 0x8872;
        /// <summary>
        /// Shader object types used when creating shaders.
        /// </summary>
        public static readonly uint GL_FRAGMENT_SHADER = 0x8B30;
        public static readonly uint GL_VERTEX_SHADER = 0x8B31;
        public static readonly uint GL_MAX_FRAGMENT_UNIFORM_COMPONENTS = 0x8B49;
        public static readonly uint GL_MAX_VERTEX_UNIFORM_COMPONENTS = 0x8B4A;
        public static readonly uint GL_MAX_VARYING_FLOATS = 0x8B4B;
        public static readonly uint GL_MAX_VERTEX_TEXTURE_IMAGE_UNITS = 0x8B4C;
        public static readonly uint GL_MAX_COMBINED_TEXTURE_IMAGE_UNITS = 0x8B4D;
        public static readonly uint GL_SHADER_TYPE = 0x8B4F;
        /// <summary>
        /// Uniform and attribute type codes returned when querying active uniforms and attributes.
        /// </summary>
        public static readonly uint GL_FLOAT_VEC2 = 0x8B50;
        public static readonly uint GL_FLOAT_VEC3 = 0x8B51;
        public static readonly uint GL_FLOAT_VEC4 = 0x8B52;
        public static readonly uint GL_INT_VEC2 = 0x8B53;
        public static readonly uint GL_INT_VEC3 = 0x8B54;
        public static readonly uint GL_INT_VEC4 = 0x8B55;
        public static readonly uint GL_BOOL = 0x8B56;
        public static readonly uint GL_BOOL_VEC2 = 0x8B57;
        public static readonly uint GL_BOOL_VEC3 = 0x8B58;
        public static readonly uint GL_BOOL_VEC4 = 0x8B59;
        public static readonly uint GL_FLOAT_MAT2 = 0x8B5A;
        public static readonly uint GL_FLOAT_MAT3 = 0x8B5B;
        public static readonly uint GL_FLOAT_MAT4 = 0x8B5C;
        public static readonly uint GL_SAMPLER_1D = 0x8B5D;
        public static readonly uint GL_SAMPLER_2D = 0x8B5E;
        public static readonly uint GL_SAMPLER_3D = 0x8B5F;
        public static readonly uint GL_SAMPLER_CUBE = 0x8B60;
        public static readonly uint GL_SAMPLER_1D_SHADOW = 0x8B61;
        public static readonly uint GL_SAMPLER_2D_SHADOW = 0x8B62;
        /// <summary>
        /// Shader and program status queries; GL_INFO_LOG_LENGTH gives the length of the compile or
        /// link log.
        /// </summary>
        public static readonly uint GL_DELETE_STATUS = 0x8B80;
        public static readonly uint GL_COMPILE_STATUS = 0x8B81;
        public static readonly uint GL_LINK_STATUS = 0x8B82;
        public static readonly uint GL_VALIDATE_STATUS = 0x8B83;
        public static readonly uint GL_INFO_LOG_LENGTH = 0x8B84;
        public static readonly uint GL_ATTACHED_SHADERS = 0x8B85;
        public static readonly uint GL_ACTIVE_UNIFORMS = 0x8B86;
        public static readonly uint GL_ACTIVE_UNIFORM_MAX_LENGTH = 0x8B87;
        public static readonly uint GL_SHADER_SOURCE_LENGTH = 0x8B88;
        public static readonly uint GL_ACTIVE_ATTRIBUTES = 0x8B89;
        public static readonly uint GL_ACTIVE_ATTRIBUTE_MAX_LENGTH = 0x8B8A;
        public static readonly uint GL_FRAGMENT_SHADER_DERIVATIVE_HINT = 0x8B8B;
        public static readonly uint GL_SHADING_LANGUAGE_VERSION = 0x8B8C;
        public static readonly uint GL_CURRENT_PROGRAM = 0x8B8D;
        /// <summary>
        /// Point sprite origin values and related state.
        /// </summary>
        public static readonly uint GL_POINT_SPRITE_COORD_ORIGIN = 0x8CA0;
        public static readonly uint GL_LOWER_LEFT = 0x8CA1;
        public static readonly uint GL_UPPER_LEFT = 0x8CA2;
        public static readonly uint GL_STENCIL_BACK_REF = 0x8CA3;
        public static readonly uint GL_STENCIL_BACK_VALUE_MASK = 0x8CA4;
        public static readonly uint GL_STENCIL_BACK_WRITEMASK = 0x8CA5;
        public static readonly uint GL_VERTEX_PROGRAM_TWO_SIDE = 0x8643;
        public static readonly uint GL_POINT_SPRITE = 0x8861;
        public static readonly uint GL_COORD_REPLACE = 0x8862;
        public static readonly uint GL_MAX_TEXTURE_COORDS = 0x8871;
        /// <summary>
        /// Pixel buffer object targets; when a pack buffer is bound, the data argument of
        /// glReadPixels is read as an offset into that buffer instead of a client address.
        /// </summary>
        public static readonly uint GL_PIXEL_PACK_BUFFER = 0x88EB;
        public static readonly uint GL_PIXEL_UNPACK_BUFFER = 0x88EC;
        public static readonly uint GL_PIXEL_PACK_BUFFER_BINDING = 0x88ED;
        public static readonly uint GL_PIXEL_UNPACK_BUFFER_BINDING = 0x88EF;
        /// <summary>
        /// Non-square matrix uniform types; the first digit is the column count.
        /// </summary>
        public static readonly uint GL_FLOAT_MAT2x3 = 0x8B65;
        public static readonly uint GL_FLOAT_MAT2x4 = 0x8B66;
        public static readonly uint GL_FLOAT_MAT3x2 = 0x8B67;
        public static readonly uint GL_FLOAT_MAT3x4 = 0x8B68;
        public static readonly uint GL_FLOAT_MAT4x2 = 0x8B69;
        public static readonly uint GL_FLOAT_MAT4x3 = 0x8B6A;
        /// <summary>
        /// sRGB color formats.
        /// </summary>
        public static readonly uint GL_SRGB = 0x8C40;
        public static readonly uint GL_SRGB8 = 0x8C41;
        public static readonly uint GL_SRGB_ALPHA = 0x8C42;
        public static readonly uint GL_SRGB8_ALPHA8 = 0x8C43;
        public static readonly uint GL_COMPRESSED_SRGB = 0x8C48;
        public static readonly uint GL_COMPRESSED_SRGB_ALPHA = 0x8C49;
        public static readonly uint GL_CURRENT_RASTER_SECONDARY_COLOR = 0x845F;
        public static readonly uint GL_SLUMINANCE_ALPHA = 0x8C44;
        public static readonly uint GL_SLUMINANCE8_ALPHA8 = 0x8C45;
        public static readonly uint GL_SLUMINANCE = 0x8C46;
        public static readonly uint GL_SLUMINANCE8 = 0x8C47;
        public static readonly uint GL_COMPRESSED_SLUMINANCE = 0x8C4A;
        public static readonly uint GL_COMPRESSED_SLUMINANCE_ALPHA = 0x8C4B;
        /// <summary>
        /// Texture compare mode used with shadow samplers.
        /// </summary>
        public static readonly uint GL_COMPARE_REF_TO_TEXTURE = 0x884E;
        /// <summary>
        /// Clip distances are numbered in a row, so distance n is GL_CLIP_DISTANCE0 + n, for 0 to
        /// 7.
        /// </summary>
        public static readonly uint GL_CLIP_DISTANCE0 = 0x3000;
        public static readonly uint GL_CLIP_DISTANCE1 = 0x3001;
        public static readonly uint GL_CLIP_DISTANCE2 = 0x3002;
        public static readonly uint GL_CLIP_DISTANCE3 = 0x3003;
        public static readonly uint GL_CLIP_DISTANCE4 = 0x3004;
        public static readonly uint GL_CLIP_DISTANCE5 = 0x3005;
        public static readonly uint GL_CLIP_DISTANCE6 = 0x3006;
        public static readonly uint GL_CLIP_DISTANCE7 = 0x3007;
        public static readonly uint GL_MAX_CLIP_DISTANCES = 0x0D32;
        /// <summary>
        /// Context version, extension count and context flag queries.
        /// </summary>
        public static readonly uint GL_MAJOR_VERSION = 0x821B;
        public static readonly uint GL_MINOR_VERSION = 0x821C;
        public static readonly uint GL_NUM_EXTENSIONS = 0x821D;
        public static readonly uint GL_CONTEXT_FLAGS = 0x821E;
        /// <summary>
        /// Compressed and floating-point internal formats.
        /// </summary>
        public static readonly uint GL_COMPRESSED_RED = 0x8225;
        public static readonly uint GL_COMPRESSED_RG = 0x8226;
        public static readonly uint GL_CONTEXT_FLAG_FORWARD_COMPATIBLE_BIT = 0x00000001;
        public static readonly uint GL_RGBA32F = 0x8814;
        public static readonly uint GL_RGB32F = 0x8815;
        public static readonly uint GL_RGBA16F = 0x881A;
        public static readonly uint GL_RGB16F = 0x881B;
        public static readonly uint GL_VERTEX_ATTRIB_ARRAY_INTEGER = 0x88FD;
        public static readonly uint GL_MAX_ARRAY_TEXTURE_LAYERS = 0x88FF;
        public static readonly uint GL_MIN_PROGRAM_TEXEL_OFFSET = 0x8904;
        public static readonly uint GL_MAX_PROGRAM_TEXEL_OFFSET = 0x8905;
        public static readonly uint GL_CLAMP_READ_COLOR = 0x891C;
        public static readonly uint GL_FIXED_ONLY = 0x891D;
        /// <summary>
        /// Same value as GL_MAX_VARYING_FLOATS (0x8B4B).
        /// </summary>
        public static readonly uint GL_MAX_VARYING_COMPONENTS = 0x8B4B;
        /// <summary>
        /// Array texture targets and bindings.
        /// </summary>
        public static readonly uint GL_TEXTURE_1D_ARRAY = 0x8C18;
        public static readonly uint GL_PROXY_TEXTURE_1D_ARRAY = 0x8C19;
        public static readonly uint GL_TEXTURE_2D_ARRAY = 0x8C1A;
        public static readonly uint GL_PROXY_TEXTURE_2D_ARRAY = 0x8C1B;
        public static readonly uint GL_TEXTURE_BINDING_1D_ARRAY = 0x8C1C;
        public static readonly uint GL_TEXTURE_BINDING_2D_ARRAY = 0x8C1D;
        /// <summary>
        /// Packed floating-point and shared-exponent formats with their matching pixel types.
        /// </summary>
        public static readonly uint GL_R11F_G11F_B10F = 0x8C3A;
        public static readonly uint GL_UNSIGNED_INT_10F_11F_11F_REV = 0x8C3B;
        public static readonly uint GL_RGB9_E5 = 0x8C3D;
        public static readonly uint GL_UNSIGNED_INT_5_9_9_9_REV = 0x8C3E;
        public static readonly uint GL_TEXTURE_SHARED_SIZE = 0x8C3F;
        /// <summary>
        /// Transform feedback state and buffer values.
        /// </summary>
        public static readonly uint GL_TRANSFORM_FEEDBACK_VARYING_MAX_LENGTH = 0x8C76;
        public static readonly uint GL_TRANSFORM_FEEDBACK_BUFFER_MODE = 0x8C7F;
        public static readonly uint GL_MAX_TRANSFORM_FEEDBACK_SEPARATE_COMPONENTS = 0x8C80;
        public static readonly uint GL_TRANSFORM_FEEDBACK_VARYINGS = 0x8C83;
        public static readonly uint GL_TRANSFORM_FEEDBACK_BUFFER_START = 0x8C84;
        public static readonly uint GL_TRANSFORM_FEEDBACK_BUFFER_SIZE = 0x8C85;
        public static readonly uint GL_PRIMITIVES_GENERATED = 0x8C87;
        public static readonly uint GL_TRANSFORM_FEEDBACK_PRIMITIVES_WRITTEN = 0x8C88;
        public static readonly uint GL_RASTERIZER_DISCARD = 0x8C89;
        public static readonly uint GL_MAX_TRANSFORM_FEEDBACK_INTERLEAVED_COMPONENTS = 0x8C8A;
        public static readonly uint GL_MAX_TRANSFORM_FEEDBACK_SEPARATE_ATTRIBS = 0x8C8B;
        public static readonly uint GL_INTERLEAVED_ATTRIBS = 0x8C8C;
        public static readonly uint GL_SEPARATE_ATTRIBS = 0x8C8D;
        public static readonly uint GL_TRANSFORM_FEEDBACK_BUFFER = 0x8C8E;
        public static readonly uint GL_TRANSFORM_FEEDBACK_BUFFER_BINDING = 0x8C8F;
        /// <summary>
        /// Integer internal formats and their matching integer pixel formats.
        /// </summary>
        public static readonly uint GL_RGBA32UI = 0x8D70;
        public static readonly uint GL_RGB32UI = 0x8D71;
        public static readonly uint GL_RGBA16UI = 0x8D76;
        public static readonly uint GL_RGB16UI = 0x8D77;
        public static readonly uint GL_RGBA8UI = 0x8D7C;
        public static readonly uint GL_RGB8UI = 0x8D7D;
        public static readonly uint GL_RGBA32I = 0x8D82;
        public static readonly uint GL_RGB32I = 0x8D83;
        public static readonly uint GL_RGBA16I = 0x8D88;
        public static readonly uint GL_RGB16I = 0x8D89;
        public static readonly uint GL_RGBA8I = 0x8D8E;
        public static readonly uint GL_RGB8I = 0x8D8F;
        public static readonly uint GL_RED_INTEGER = 0x8D94;
        public static readonly uint GL_GREEN_INTEGER = 0x8D95;
        public static readonly uint GL_BLUE_INTEGER = 0x8D96;
        public static readonly uint GL_RGB_INTEGER = 0x8D98;
        public static readonly uint GL_RGBA_INTEGER = 0x8D99;
        public static readonly uint GL_BGR_INTEGER = 0x8D9A;
        public static readonly uint GL_BGRA_INTEGER = 0x8D9B;
        /// <summary>
        /// Array, shadow and integer sampler type codes.
        /// </summary>
        public static readonly uint GL_SAMPLER_1D_ARRAY = 0x8DC0;
        public static readonly uint GL_SAMPLER_2D_ARRAY = 0x8DC1;
        public static readonly uint GL_SAMPLER_1D_ARRAY_SHADOW = 0x8DC3;
        public static readonly uint GL_SAMPLER_2D_ARRAY_SHADOW = 0x8DC4;
        public static readonly uint GL_SAMPLER_CUBE_SHADOW = 0x8DC5;
        public static readonly uint GL_UNSIGNED_INT_VEC2 = 0x8DC6;
        public static readonly uint GL_UNSIGNED_INT_VEC3 = 0x8DC7;
        public static readonly uint GL_UNSIGNED_INT_VEC4 = 0x8DC8;
        public static readonly uint GL_INT_SAMPLER_1D = 0x8DC9;
        public static readonly uint GL_INT_SAMPLER_2D = 0x8DCA;
        public static readonly uint GL_INT_SAMPLER_3D = 0x8DCB;
        public static readonly uint GL_INT_SAMPLER_CUBE = 0x8DCC;
        public static readonly uint GL_INT_SAMPLER_1D_ARRAY = 0x8DCE;
        public static readonly uint GL_INT_SAMPLER_2D_ARRAY = 0x8DCF;
        public static readonly uint GL_UNSIGNED_INT_SAMPLER_1D = 0x8DD1;
        public static readonly uint GL_UNSIGNED_INT_SAMPLER_2D = 0x8DD2;
        public static readonly uint GL_UNSIGNED_INT_SAMPLER_3D = 0x8DD3;
        public static readonly uint GL_UNSIGNED_INT_SAMPLER_CUBE = 0x8DD4;
        public static readonly uint GL_UNSIGNED_INT_SAMPLER_1D_ARRAY = 0x8DD6;
        public static readonly uint GL_UNSIGNED_INT_SAMPLER_2D_ARRAY = 0x8DD7;
        /// <summary>
        /// Conditional render wait modes.
        /// </summary>
        public static readonly uint GL_QUERY_WAIT = 0x8E13;
        public static readonly uint GL_QUERY_NO_WAIT = 0x8E14;
        public static readonly uint GL_QUERY_BY_REGION_WAIT = 0x8E15;
        public static readonly uint GL_QUERY_BY_REGION_NO_WAIT = 0x8E16;
        /// <summary>
        /// Mapped buffer range queries.
        /// </summary>
        public static readonly uint GL_BUFFER_ACCESS_FLAGS = 0x911F;
        public static readonly uint GL_BUFFER_MAP_LENGTH = 0x9120;
        public static readonly uint GL_BUFFER_MAP_OFFSET = 0x9121;
        /// <summary>
        /// Floating-point depth formats.
        /// </summary>
        public static readonly uint GL_DEPTH_COMPONENT32F = 0x8CAC;
        public static readonly uint GL_DEPTH32F_STENCIL8 = 0x8CAD;
        public static readonly uint GL_FLOAT_32_UNSIGNED_INT_24_8_REV = 0x8DAD;
        /// <summary>
        /// Framebuffer object state, attachment queries and depth-stencil types.
        /// </summary>
        public static readonly uint GL_INVALID_FRAMEBUFFER_OPERATION = 0x0506;
        public static readonly uint GL_FRAMEBUFFER_ATTACHMENT_COLOR_ENCODING = 0x8210;
        public static readonly uint GL_FRAMEBUFFER_ATTACHMENT_COMPONENT_TYPE = 0x8211;
        public static readonly uint GL_FRAMEBUFFER_ATTACHMENT_RED_SIZE = 0x8212;
        public static readonly uint GL_FRAMEBUFFER_ATTACHMENT_GREEN_SIZE = 0x8213;
        public static readonly uint GL_FRAMEBUFFER_ATTACHMENT_BLUE_SIZE = 0x8214;
        public static readonly uint GL_FRAMEBUFFER_ATTACHMENT_ALPHA_SIZE = 0x8215;
        public static readonly uint GL_FRAMEBUFFER_ATTACHMENT_DEPTH_SIZE = 0x8216;
        public static readonly uint GL_FRAMEBUFFER_ATTACHMENT_STENCIL_SIZE = 0x8217;
        public static readonly uint GL_FRAMEBUFFER_DEFAULT = 0x8218;
        public static readonly uint GL_FRAMEBUFFER_UNDEFINED = 0x8219;
        public static readonly uint GL_DEPTH_STENCIL_ATTACHMENT = 0x821A;
        public static readonly uint GL_MAX_RENDERBUFFER_SIZE = 0x84E8;
        public static readonly uint GL_DEPTH_STENCIL = 0x84F9;
        public static readonly uint GL_UNSIGNED_INT_24_8 = 0x84FA;
        public static readonly uint GL_DEPTH24_STENCIL8 = 0x88F0;
        public static readonly uint GL_TEXTURE_STENCIL_SIZE = 0x88F1;
        public static readonly uint GL_TEXTURE_RED_TYPE = 0x8C10;
        public static readonly uint GL_TEXTURE_GREEN_TYPE = 0x8C11;
        public static readonly uint GL_TEXTURE_BLUE_TYPE = 0x8C12;
        public static readonly uint GL_TEXTURE_ALPHA_TYPE = 0x8C13;
        public static readonly uint GL_TEXTURE_DEPTH_TYPE = 0x8C16;
        public static readonly uint GL_UNSIGNED_NORMALIZED = 0x8C17;
        /// <summary>
        /// GL_FRAMEBUFFER_BINDING and GL_DRAW_FRAMEBUFFER_BINDING share 0x8CA6 and report the same
        /// binding.
        /// </summary>
        public static readonly uint GL_FRAMEBUFFER_BINDING = 0x8CA6;
        public static readonly uint GL_DRAW_FRAMEBUFFER_BINDING = 0x8CA6;
        public static readonly uint GL_RENDERBUFFER_BINDING = 0x8CA7;
        /// <summary>
        /// Separate read and draw targets for glBindFramebuffer; before glBlitFramebuffer, bind the
        /// source to GL_READ_FRAMEBUFFER and the destination to GL_DRAW_FRAMEBUFFER.
        /// </summary>
        public static readonly uint GL_READ_FRAMEBUFFER = 0x8CA8;
        public static readonly uint GL_DRAW_FRAMEBUFFER = 0x8CA9;
        public static readonly uint GL_READ_FRAMEBUFFER_BINDING = 0x8CAA;
        public static readonly uint GL_RENDERBUFFER_SAMPLES = 0x8CAB;
        public static readonly uint GL_FRAMEBUFFER_ATTACHMENT_OBJECT_TYPE = 0x8CD0;
        public static readonly uint GL_FRAMEBUFFER_ATTACHMENT_OBJECT_NAME = 0x8CD1;
        public static readonly uint GL_FRAMEBUFFER_ATTACHMENT_TEXTURE_LEVEL = 0x8CD2;
        public static readonly uint GL_FRAMEBUFFER_ATTACHMENT_TEXTURE_CUBE_MAP_FACE = 0x8CD3;
        public static readonly uint GL_FRAMEBUFFER_ATTACHMENT_TEXTURE_LAYER = 0x8CD4;
        /// <summary>
        /// Results of glCheckFramebufferStatus; any value other than GL_FRAMEBUFFER_COMPLETE means
        /// the bound framebuffer cannot be rendered to or read from.
        /// </summary>
        public static readonly uint GL_FRAMEBUFFER_COMPLETE = 0x8CD5;
        public static readonly uint GL_FRAMEBUFFER_INCOMPLETE_ATTACHMENT = 0x8CD6;
        public static readonly uint GL_FRAMEBUFFER_INCOMPLETE_MISSING_ATTACHMENT = 0x8CD7;
        public static readonly uint GL_FRAMEBUFFER_INCOMPLETE_DRAW_BUFFER = 0x8CDB;
        public static readonly uint GL_FRAMEBUFFER_INCOMPLETE_READ_BUFFER = 0x8CDC;
        public static readonly uint GL_FRAMEBUFFER_UNSUPPORTED = 0x8CDD;
        public static readonly uint GL_MAX_COLOR_ATTACHMENTS = 0x8CDF;
        /// <summary>
        /// Color attachment points are numbered in a row, so attachment n is GL_COLOR_ATTACHMENT0 +
        /// n; for example 0x8CE0 + 2 = 0x8CE2.
        /// </summary>
        public static readonly uint GL_COLOR_ATTACHMENT0 = 0x8CE0;
        public static readonly uint GL_COLOR_ATTACHMENT1 = 0x8CE1;
        public static readonly uint GL_COLOR_ATTACHMENT2 = 0x8CE2;
        public static readonly uint GL_COLOR_ATTACHMENT3 = 0x8CE3;
        public static readonly uint GL_COLOR_ATTACHMENT4 = 0x8CE4;
        public static readonly uint GL_COLOR_ATTACHMENT5 = 0x8CE5;
        public static readonly uint GL_COLOR_ATTACHMENT6 = 0x8CE6;
        public static readonly uint GL_COLOR_ATTACHMENT7 = 0x8CE7;
        public static readonly uint GL_COLOR_ATTACHMENT8 = 0x8CE8;
        public static readonly uint GL_COLOR_ATTACHMENT9 = 0x8CE9;
        public static readonly uint GL_COLOR_ATTACHMENT10 = 0x8CEA;
        public static readonly uint GL_COLOR_ATTACHMENT11 = 0x8CEB;
        public static readonly uint GL_COLOR_ATTACHMENT12 = 0x8CEC;
        public static readonly uint GL_COLOR_ATTACHMENT13 = 0x8CED;
        public static readonly uint GL_COLOR_ATTACHMENT14 = 0x8CEE;
        public static readonly uint GL_COLOR_ATTACHMENT15 = 0x8CEF;
        public static readonly uint GL_COLOR_ATTACHMENT16 = 0x8CF0;
        public static readonly uint GL_COLOR_ATTACHMENT17 = 0x8CF1;
        public static readonly uint GL_COLOR_ATTACHMENT18 = 0x8CF2;
        public static readonly uint GL_COLOR_ATTACHMENT19 = 0x8CF3;
        public static readonly uint GL_COLOR_ATTACHMENT20 = 0x8CF4;
        public static readonly uint GL_COLOR_ATTACHMENT21 = 0x8CF5;
        public static readonly uint GL_COLOR_ATTACHMENT22 = 0x8CF6;
        public static readonly uint GL_COLOR_ATTACHMENT23 = 0x8CF7;
        public static readonly uint GL_COLOR_ATTACHMENT24 = 0x8CF8;
        public static readonly uint GL_COLOR_ATTACHMENT25 = 0x8CF9;
        public static readonly uint GL_COLOR_ATTACHMENT26 = 0x8CFA;
        public static readonly uint GL_COLOR_ATTACHMENT27 = 0x8CFB;
        public static readonly uint GL_COLOR_ATTACHMENT28 = 0x8CFC;
        public static readonly uint GL_COLOR_ATTACHMENT29 = 0x8CFD;
        public static readonly uint GL_COLOR_ATTACHMENT30 = 0x8CFE;
        public static readonly uint GL_COLOR_ATTACHMENT31 = 0x8CFF;
        /// <summary>
        /// Depth and stencil attachment points, followed by the framebuffer and renderbuffer
        /// targets passed to glBindFramebuffer, glBindRenderbuffer and glFramebufferRenderbuffer.
        /// </summary>
        public static readonly uint GL_DEPTH_ATTACHMENT = 0x8D00;
        public static readonly uint GL_STENCIL_ATTACHMENT = 0x8D20;
        public static readonly uint GL_FRAMEBUFFER = 0x8D40;
        public static readonly uint GL_RENDERBUFFER = 0x8D41;
        /// <summary>
        /// Renderbuffer query names and stencil formats that glRenderbufferStorage accepts.
        /// </summary>
        public static readonly uint GL_RENDERBUFFER_WIDTH = 0x8D42;
        public static readonly uint GL_RENDERBUFFER_HEIGHT = 0x8D43;
        public static readonly uint GL_RENDERBUFFER_INTERNAL_FORMAT = 0x8D44;
        public static readonly uint GL_STENCIL_INDEX1 = 0x8D46;
        public static readonly uint GL_STENCIL_INDEX4 = 0x8D47;
        public static readonly uint GL_STENCIL_INDEX8 = 0x8D48;
        public static readonly uint GL_STENCIL_INDEX16 = 0x8D49;
        public static readonly uint GL_RENDERBUFFER_RED_SIZE = 0x8D50;
        public static readonly uint GL_RENDERBUFFER_GREEN_SIZE = 0x8D51;
        public static readonly uint GL_RENDERBUFFER_BLUE_SIZE = 0x8D52;
        public static readonly uint GL_RENDERBUFFER_ALPHA_SIZE = 0x8D53;
        public static readonly uint GL_RENDERBUFFER_DEPTH_SIZE = 0x8D54;
        public static readonly uint GL_RENDERBUFFER_STENCIL_SIZE = 0x8D55;
        public static readonly uint GL_FRAMEBUFFER_INCOMPLETE_MULTISAMPLE = 0x8D56;
        /// <summary>
        /// Largest sample count a renderbuffer may use.
        /// </summary>
        public static readonly uint GL_MAX_SAMPLES = 0x8D57;
        public static readonly uint GL_INDEX = 0x8222;
        public static readonly uint GL_TEXTURE_LUMINANCE_TYPE = 0x8C14;
        public static readonly uint GL_TEXTURE_INTENSITY_TYPE = 0x8C15;
        public static readonly uint GL_FRAMEBUFFER_SRGB = 0x8DB9;
        public static readonly uint GL_HALF_FLOAT = 0x140B;
        /// <summary>
        /// Buffer mapping access flags; they are bits and combine with |, for example read plus
        /// write is 0x0001 | 0x0002 = 0x0003.
        /// </summary>
        public static readonly uint GL_MAP_READ_BIT = 0x0001;
        public static readonly uint GL_MAP_WRITE_BIT = 0x0002;
        public static readonly uint GL_MAP_INVALIDATE_RANGE_BIT = 0x0004;
        public static readonly uint GL_MAP_INVALIDATE_BUFFER_BIT = 0x0008;
        public static readonly uint GL_MAP_FLUSH_EXPLICIT_BIT = 0x0010;
        public static readonly uint GL_MAP_UNSYNCHRONIZED_BIT = 0x0020;
        public static readonly uint GL_COMPRESSED_RED_RGTC1 = 0x8DBB;
        public static readonly uint GL_COMPRESSED_SIGNED_RED_RGTC1 = 0x8DBC;
        public static readonly uint GL_COMPRESSED_RG_RGTC2 = 0x8DBD;
        public static readonly uint GL_COMPRESSED_SIGNED_RG_RGTC2 = 0x8DBE;
        /// <summary>
        /// One- and two-channel formats, including sized internal formats for renderbuffer or
        /// texture storage.
        /// </summary>
        public static readonly uint GL_RG = 0x8227;
        public static readonly uint GL_RG_INTEGER = 0x8228;
        public static readonly uint GL_R8 = 0x8229;
        public static readonly uint GL_R16 = 0x822A;
        public static readonly uint GL_RG8 = 0x822B;
        public static readonly uint GL_RG16 = 0x822C;
        public static readonly uint GL_R16F = 0x822D;
        public static readonly uint GL_R32F = 0x822E;
        public static readonly uint GL_RG16F = 0x822F;
        public static readonly uint GL_RG32F = 0x8230;
        public static readonly uint GL_R8I = 0x8231;
        public static readonly uint GL_R8UI = 0x8232;
        public static readonly uint GL_R16I = 0x8233;
        public static readonly uint GL_R16UI = 0x8234;
        public static readonly uint GL_R32I = 0x8235;
        public static readonly uint GL_R32UI = 0x8236;
        public static readonly uint GL_RG8I = 0x8237;
        public static readonly uint GL_RG8UI = 0x8238;
        public static readonly uint GL_RG16I = 0x8239;
        public static readonly uint GL_RG16UI = 0x823A;
        public static readonly uint GL_RG32I = 0x823B;
        public static readonly uint GL_RG32UI = 0x823C;
        public static readonly uint GL_VERTEX_ARRAY_BINDING = 0x85B5;
        public static readonly uint GL_CLAMP_VERTEX_COLOR = 0x891A;
        public static readonly uint GL_CLAMP_FRAGMENT_COLOR = 0x891B;
        public static readonly uint GL_ALPHA_INTEGER = 0x8D97;

        /// <summary>
        /// WGL_ARB_create_context attribute names and values are int because
        /// wglCreateContextAttribsARB takes an int[] list. The list holds name and value pairs and
        /// ends with 0; for example { WGL_CONTEXT_MAJOR_VERSION_ARB, 3,
        /// WGL_CONTEXT_MINOR_VERSION_ARB, 3, 0 } requests a 3.3 context.
        /// </summary>
        public static readonly int WGL_CONTEXT_MAJOR_VERSION_ARB = 0x2091;
        public static readonly int WGL_CONTEXT_MINOR_VERSION_ARB = 0x2092;
        public static readonly int WGL_CONTEXT_LAYER_PLANE_ARB = 0x2093;
        public static readonly int WGL_CONTEXT_FLAGS_ARB = 0x2094;
        public static readonly int WGL_CONTEXT_PROFILE_MASK_ARB = 0x9126;
        /// <summary>
        /// The debug and forward-compatible bits combine as the value of WGL_CONTEXT_FLAGS_ARB, and
        /// the core and compatibility bits as the value of WGL_CONTEXT_PROFILE_MASK_ARB. The debug
        /// bit and the core bit are both 1 but belong to different attributes.
        /// </summary>
        public static readonly int WGL_CONTEXT_DEBUG_BIT_ARB = 0x0001;
        public static readonly int WGL_CONTEXT_FORWARD_COMPATIBLE_BIT_ARB = 0x0002;
        public static readonly int WGL_CONTEXT_CORE_PROFILE_BIT_ARB = 0x00000001;
        public static readonly int WGL_CONTEXT_COMPATIBILITY_PROFILE_BIT_ARB = 0x00000002;
        /// <summary>
        /// Error codes that wglCreateContextAttribsARB reports through the Win32 last error when it
        /// returns a zero handle.
        /// </summary>
        public static readonly int ERROR_INVALID_VERSION_ARB = 0x2095;
        public static readonly int ERROR_INVALID_PROFILE_ARB = 0x2096;

        /// <summary>
        /// Library name loaded by the constructor; LoadLibPath accepts any other path.
        /// </summary>
        public const string OpenGL32 = "opengl32.dll";
        public const string Glu32 = "Glu32.dll";

        /// <summary>
        /// Module handle of the loaded library, zero whenever none is loaded. This instance owns it
        /// and releases it in ClearLibrary; derived classes can read it but cannot replace it.
        /// </summary>
        protected IntPtr DllHandle { get; private set; }

        /// <summary>
        /// Core entry points, bound from the loaded module's exports by LoadCoreFunctions. Each
        /// property stays null if its lookup returned a zero pointer. The exported symbol looked up
        /// is the name of the property's delegate type.
        /// </summary>
        public Prototypes.glClear glClear { get; private set; }
        public Prototypes.glClearColor glClearColor { get; private set; }
        public Prototypes.glGetString glGetString { get; private set; }
        public Prototypes.glReadBuffer glReadBuffer { get; private set; }
        public Prototypes.glReadPixels glReadPixels { get; private set; }
        /// <summary>
        /// wglGetProcAddress must be non-null before TryLoadContextDel, IsContextDelAvailable,
        /// LoadContextDependentFunctions, TryLoadAnyGlFnPtr or TryLoadAnyGlDel is called, because
        /// they invoke it directly.
        /// </summary>
        public Prototypes.wglCreateContext wglCreateContext { get; private set; }
        public Prototypes.wglDeleteContext wglDeleteContext { get; private set; }
        public Prototypes.wglGetProcAddress wglGetProcAddress { get; private set; }
        public Prototypes.wglMakeCurrent wglMakeCurrent { get; private set; }

        /// <summary>
        /// Context-dependent entry points, null until LoadContextDependentFunctions runs while a
        /// context is current. They are nulled again whenever the library is reloaded or released.
        /// Pointers from wglGetProcAddress may differ between contexts with different pixel
        /// formats, so reload them when the current context changes to a different one.
        /// </summary>
        public Prototypes.glBindFramebuffer glBindFramebuffer { get; private set; }
        public Prototypes.glBindRenderbuffer glBindRenderbuffer { get; private set; }
        public Prototypes.glBlitFramebuffer glBlitFramebuffer { get; private set; }
        public Prototypes.glCheckFramebufferStatus glCheckFramebufferStatus { get; private set; }
        public Prototypes.glDeleteFramebuffers glDeleteFramebuffers { get; private set; }
        public Prototypes.glDeleteRenderbuffers glDeleteRenderbuffers { get; private set; }
        public Prototypes.glFramebufferRenderbuffer glFramebufferRenderbuffer { get; private set; }
        public Prototypes.glGenFramebuffers glGenFramebuffers { get; private set; }
        public Prototypes.glGenRenderbuffers glGenRenderbuffers { get; private set; }
        public Prototypes.glRenderbufferStorage glRenderbufferStorage { get; private set; }
        public Prototypes.wglCreateContextAttribsARB wglCreateContextAttribsARB { get; private set; }

        /// <summary>
        /// Makes Dispose(bool) run its release step only once, whether it is reached from Dispose
        /// or from the finalizer.
        /// </summary>
        private bool disposedValue = false;

        /// <summary>
        /// Class constructor.
        /// </summary>
        public RsOpenGlInterop()
        {
            // Loading happens during construction, so a new instance already has its core
            // delegates. Call CheckCoreFunctions to learn whether all of them were bound, because
            // a zero lookup pointer leaves a property null instead of stopping construction.
            LoadLibPath(OpenGL32);
        }

        /// <summary>
        /// Runs only when Dispose was never called, since Dispose suppresses finalization. It
        /// passes false, but Dispose(bool) ignores the flag and still frees the module handle.
        /// </summary>
        ~RsOpenGlInterop()
        {
            Dispose(false);
        }

        /// <summary>
        /// Replaces whatever library is loaded with the one at libPath and rebinds the core group
        /// from it. The context-dependent group ends up null and must be reloaded with
        /// LoadContextDependentFunctions after a context is current again.
        /// </summary>
        public void LoadLibPath(string libPath)
        {
            // Clearing first frees any previous handle and nulls every delegate, so no property
            // keeps pointing into a module that is about to be unloaded.
            ClearLibrary();

            // The handle must be stored before LoadCoreFunctions, because TryLoadCoreFnPtr reads
            // DllHandle for every lookup.
            DllHandle = RsMicrosoftInterop.LoadLibrary(libPath);
            LoadCoreFunctions();
        }

        /// <summary>
        /// Returns true only when all nine core properties are non-null; the context-dependent
        /// group is not checked. Once one entry is null, the &amp;&amp; skips the remaining Get
        /// calls, but the loop still walks the rest of the list.
        /// </summary>
        public bool CheckCoreFunctions()
        {
            bool result = true;
            foreach (DelegatePropertyHelper item in GetCoreFunctions())
            {
                result = result && item.Get() != null;
            }

            return result;
        }

        /// <summary>
        /// Nulls the nine core properties but leaves the module handle loaded; LoadLibPath or
        /// LoadCoreFunctions is needed to bind them again.
        /// </summary>
        public void ClearCoreFunctions()
        {
            foreach (DelegatePropertyHelper item in GetCoreFunctions())
            {
                item.Set(null);
            }
        }

        /// <summary>
        /// Binds the eleven context-dependent properties through wglGetProcAddress. A context must
        /// be current on the calling thread, and wglGetProcAddress must be loaded, or invoking the
        /// null delegate throws NullReferenceException. Each entry is overwritten, so a function
        /// the driver lacks becomes null even if it was bound before. The per-entry results are
        /// discarded, so check each property yourself.
        /// </summary>
        public void LoadContextDependentFunctions()
        {
            foreach (DelegatePropertyHelper item in GetContextDependentFunctions())
            {
                item.LoadContext(this);
            }
        }

        /// <summary>
        /// Nulls the context-dependent properties, for example after the context they were loaded
        /// for has been deleted; the core group and the handle stay loaded.
        /// </summary>
        public void ClearContextDependentFunctions()
        {
            foreach (DelegatePropertyHelper item in GetContextDependentFunctions())
            {
                item.Set(null);
            }
        }

        /// <summary>
        /// Looks up an export by name in the loaded module. A null, empty or whitespace name
        /// returns IntPtr.Zero without any native call.
        /// </summary>
        public IntPtr TryLoadCoreFnPtr(string fnName)
        {
            if (!string.IsNullOrWhiteSpace(fnName))
            {
                return RsMicrosoftInterop.LoadNativeFnPtr(DllHandle, fnName);
            }

            return IntPtr.Zero;
        }

        /// <summary>
        /// The export name is typeof(FnDel).Name, which for a nested type omits the declaring
        /// class: Prototypes.glClear looks up "glClear". FnDel must be a non-generic delegate type,
        /// since Marshal.GetDelegateForFunctionPointer rejects other types with ArgumentException,
        /// which the class constraint alone does not prevent.
        /// </summary>
        public FnDel TryLoadCoreFnDel<FnDel>() where FnDel : class
        {
            IntPtr ptrFn = TryLoadCoreFnPtr(typeof(FnDel).Name);
            if (ptrFn != IntPtr.Zero)
            {
                // The delegate created has runtime type FnDel, so the as cast never yields null
                // here; that exact type is also what DelegatePropertyHelper.Set requires.
                return Marshal.GetDelegateForFunctionPointer(ptrFn, typeof(FnDel)) as FnDel;
            }

            return null;
        }

        /// <summary>
        /// Builds a delegate only to test for it and then drops it; it has the same preconditions
        /// as TryLoadContextDel.
        /// </summary>
        public bool IsContextDelAvailable<FnDel>() where FnDel : class
        {
            return TryLoadContextDel<FnDel>() != null;
        }

        /// <summary>
        /// Resolves FnDel by name through the driver instead of the module's exports. A current
        /// context is required for useful results, and wglGetProcAddress must already be bound.
        /// There is no fallback to the export table here.
        /// </summary>
        public FnDel TryLoadContextDel<FnDel>() where FnDel : class
        {
            IntPtr ptrFn = wglGetProcAddress(typeof(FnDel).Name);
            if (ptrFn != IntPtr.Zero)
            {
                return Marshal.GetDelegateForFunctionPointer(ptrFn, typeof(FnDel)) as FnDel;
            }

            return null;
        }

        /// <summary>
        /// Asks the driver first and falls back to the module's exports, because wglGetProcAddress
        /// returns NULL for the OpenGL 1.1 functions that opengl32.dll exports itself. "glClear" is
        /// found in the second step and "glBindFramebuffer" in the first. A null or whitespace name
        /// returns IntPtr.Zero without calling wglGetProcAddress.
        /// </summary>
        public IntPtr TryLoadAnyGlFnPtr(string fnName)
        {
            IntPtr ptrFn = IntPtr.Zero;
            if (!string.IsNullOrWhiteSpace(fnName))
            {
                ptrFn = wglGetProcAddress(fnName);
                if (ptrFn == IntPtr.Zero)
                {
                    ptrFn = TryLoadCoreFnPtr(fnName);
                }
            }

            return ptrFn;
        }

        /// <summary>
        /// Delegate form of TryLoadAnyGlFnPtr, using the same rule that the name of FnDel is the
        /// symbol looked up; returns null when neither lookup finds it.
        /// </summary>
        public FnDel TryLoadAnyGlDel<FnDel>() where FnDel : class
        {
            IntPtr ptrFn = TryLoadAnyGlFnPtr(typeof(FnDel).Name);
            if (ptrFn != IntPtr.Zero)
            {
                return Marshal.GetDelegateForFunctionPointer(ptrFn, typeof(FnDel)) as FnDel;
            }

            return null;
        }

        #region IDisposable

        /// <inheritdoc/>
        public void Dispose()
        {
            // Releases the library and all delegates, then suppresses the finalizer so the release
            // does not run a second time from the finalizer thread.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposing flag is not consulted: both the Dispose path and the finalizer path free
        /// the native handle. Repeated calls do nothing once disposedValue is set. An override
        /// should call this base method so the handle is still released.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                ClearLibrary();
                disposedValue = true;
            }
        }

        /// <summary>
        /// Shared by LoadLibPath and disposal. The delegates are nulled before FreeLibrary so none
        /// of them refers to code in an unloaded module, and the handle is zeroed afterwards so a
        /// later call does not free it a second time. With no library loaded, only the nulling
        /// happens.
        /// </summary>
        private void ClearLibrary()
        {
            ClearCoreFunctions();
            ClearContextDependentFunctions();
            if (DllHandle != IntPtr.Zero)
            {
                RsMicrosoftInterop.FreeLibrary(DllHandle);
                DllHandle = IntPtr.Zero;
            }
        }

        #endregion IDisposable


        /// <summary>
        /// Binds each core property from the current module; per-entry results are discarded, and
        /// CheckCoreFunctions reports the overall outcome.
        /// </summary>
        private void LoadCoreFunctions()
        {
            foreach (DelegatePropertyHelper item in GetCoreFunctions())
            {
                item.LoadCore(this);
            }
        }

        /// <summary>
        /// An iterator that creates fresh helper objects on every enumeration, each closing over
        /// this instance's property. Adding a core function takes three steps: a prototype delegate
        /// named after the export, a property of that type, and a matching entry here. The order of
        /// entries has no effect.
        /// </summary>
        private IEnumerable<DelegatePropertyHelper> GetCoreFunctions()
        {
            yield return
                    new DelegatePropertyHelper<Prototypes.glClear>(
                        getter: () => glClear,
                        setter: del => glClear = del);
            yield return
                    new DelegatePropertyHelper<Prototypes.glClearColor>(
                        getter: () => glClearColor,
                        setter: del => glClearColor = del);
            yield return
                    new DelegatePropertyHelper<Prototypes.glGetString>(
                        getter: () => glGetString,
                        setter: del => glGetString = del);
            yield return
                    new DelegatePropertyHelper<Prototypes.glReadBuffer>(
                        getter: () => glReadBuffer,
                        setter: del => glReadBuffer = del);
            yield return
                    new DelegatePropertyHelper<Prototypes.glReadPixels>(
                        getter: () => glReadPixels,
                        setter: del => glReadPixels = del);
            yield return
                    new DelegatePropertyHelper<Prototypes.wglCreateContext>(
                        getter: () => wglCreateContext,
                        setter: del => wglCreateContext = del);
            yield return
                    new DelegatePropertyHelper<Prototypes.wglDeleteContext>(
                        getter: () => wglDeleteContext,
                        setter: del => wglDeleteContext = del);
            yield return
                    new DelegatePropertyHelper<Prototypes.wglGetProcAddress>(
                        getter: () => wglGetProcAddress,
                        setter: del => wglGetProcAddress = del);
            yield return
                    new DelegatePropertyHelper<Prototypes.wglMakeCurrent>(
                        getter: () => wglMakeCurrent,
                        setter: del => wglMakeCurrent = del);
        }

        /// <summary>
        /// Same pattern as GetCoreFunctions for the eleven functions resolved through
        /// wglGetProcAddress; a new entry here is bound by LoadContextDependentFunctions and
        /// cleared by ClearContextDependentFunctions and ClearLibrary.
        /// </summary>
        private IEnumerable<DelegatePropertyHelper> GetContextDependentFunctions()
        {
            yield return
                    new DelegatePropertyHelper<Prototypes.glBindFramebuffer>(
                        getter: () => glBindFramebuffer,
                        setter: del => glBindFramebuffer = del);
            yield return
                    new DelegatePropertyHelper<Prototypes.glBindRenderbuffer>(
                        getter: () => glBindRenderbuffer,
                        setter: del => glBindRenderbuffer = del);
            yield return
                    new DelegatePropertyHelper<Prototypes.glBlitFramebuffer>(
                        getter: () => glBlitFramebuffer,
                        setter: del => glBlitFramebuffer = del);
            yield return
                    new DelegatePropertyHelper<Prototypes.glCheckFramebufferStatus>(
                        getter: () => glCheckFramebufferStatus,
                        setter: del => glCheckFramebufferStatus = del);
            yield return
                    new DelegatePropertyHelper<Prototypes.glDeleteFramebuffers>(
                        getter: () => glDeleteFramebuffers,
                        setter: del => glDeleteFramebuffers = del);
            yield return
                    new DelegatePropertyHelper<Prototypes.glDeleteRenderbuffers>(
                        getter: () => glDeleteRenderbuffers,
                        setter: del => glDeleteRenderbuffers = del);
            yield return
                    new DelegatePropertyHelper<Prototypes.glFramebufferRenderbuffer>(
                        getter: () => glFramebufferRenderbuffer,
                        setter: del => glFramebufferRenderbuffer = del);
            yield return
                    new DelegatePropertyHelper<Prototypes.glGenFramebuffers>(
                        getter: () => glGenFramebuffers,
                        setter: del => glGenFramebuffers = del);
            yield return
                    new DelegatePropertyHelper<Prototypes.glGenRenderbuffers>(
                        getter: () => glGenRenderbuffers,
                        setter: del => glGenRenderbuffers = del);
            yield return
                    new DelegatePropertyHelper<Prototypes.glRenderbufferStorage>(
                        getter: () => glRenderbufferStorage,
                        setter: del => glRenderbufferStorage = del);
            yield return
                    new DelegatePropertyHelper<Prototypes.wglCreateContextAttribsARB>(
                        getter: () => wglCreateContextAttribsARB,
                        setter: del => wglCreateContextAttribsARB = del);
        }

        /// <summary>
        /// Non-generic base so the two lists can hold helpers for different delegate types and be
        /// processed in one loop.
        /// </summary>
        private abstract class DelegatePropertyHelper
        {
            public abstract System.Delegate Get();
            public abstract bool Set(System.Delegate del);
            public abstract bool LoadCore(RsOpenGlInterop glFuncs);
            public abstract bool LoadContext(RsOpenGlInterop glFuncs);
        }

        /// <summary>
        /// Connects one delegate property of type T to the load and clear operations through the
        /// getter and setter lambdas supplied by the lists.
        /// </summary>
        private class DelegatePropertyHelper<T> : DelegatePropertyHelper where T: class
        {
            /// <summary>
            /// Typed accessor delegates matching the property's getter and setter, so no reflection
            /// is needed to read or write it.
            /// </summary>
            public delegate T Getter();
            public delegate void Setter(T del);


            /// <summary>
            /// Both accessors may be null; Get then returns null and Set stores nothing.
            /// </summary>
            public DelegatePropertyHelper(Getter getter, Setter setter)
            {
                _getter = getter;
                _setter = setter;
            }

            /// <summary>
            /// Returns the property's current delegate, typed as System.Delegate so
            /// CheckCoreFunctions can test it without knowing T.
            /// </summary>
            public override System.Delegate Get()
            {
                if (_getter == null) { return null; }
                return _getter() as System.Delegate;
            }

            public override bool Set(System.Delegate del)
            {
                // Only a delegate whose runtime type is exactly T is stored;
                // Marshal.GetDelegateForFunctionPointer with typeof(T) produces such an instance.
                // A null argument is stored too, clearing the entry; a delegate of another type is
                // not stored.
                if ((del == null || del.GetType() == typeof(T)) && _setter != null)
                {
                    // Because of the exact type test, this cast turns only a null argument into
                    // null, never a non-null delegate.
                    _setter(del as T);
                }

                return false;
            }

            /// <summary>
            /// Set is called even when the lookup fails, so a failed reload replaces an earlier
            /// delegate with null instead of leaving it behind. The return value reports whether
            /// the export was found.
            /// </summary>
            public override bool LoadCore(RsOpenGlInterop glFuncs)
            {
                System.Delegate del = glFuncs.TryLoadCoreFnDel<T>() as System.Delegate;
                Set(del);
                return del != null;
            }

            /// <summary>
            /// Same as LoadCore but resolves through wglGetProcAddress, so a context must be
            /// current and wglGetProcAddress bound.
            /// </summary>
            public override bool LoadContext(RsOpenGlInterop glFuncs)
            {
                System.Delegate del = glFuncs.TryLoadContextDel<T>() as System.Delegate;
                Set(del);
                return del != null;
            }

            /// <summary>
            /// Captured accessors for one property of the owning RsOpenGlInterop instance.
            /// </summary>
            private Getter _getter;
            private Setter _setter;
        }


        /// <summary>
        /// Each delegate name must match the native symbol exactly, including case, because lookups
        /// use the type's Name. StdCall matches the WINAPI convention of these functions on 32-bit
        /// Windows; on 64-bit Windows the runtime uses the single platform convention and the
        /// attribute has no effect.
        /// </summary>
        public static class Prototypes
        {
            /// <summary>
            /// Target is GL_FRAMEBUFFER, GL_READ_FRAMEBUFFER or GL_DRAW_FRAMEBUFFER; a framebuffer
            /// name of 0 binds the default framebuffer of the window.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.StdCall)]
            public delegate void glBindFramebuffer(uint target, uint framebuffer);

            /// <summary>
            /// Target is GL_RENDERBUFFER; the bound renderbuffer is the one glRenderbufferStorage
            /// allocates for.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.StdCall)]
            public delegate void glBindRenderbuffer(uint target, uint renderbuffer);

            /// <summary>
            /// Copies a rectangle from the read framebuffer to the draw framebuffer. The corners
            /// are given with X1 and Y1 exclusive, so source 0,0,640,480 to destination
            /// 0,0,1280,960 scales the image by 2. The mask takes the buffer bits, and the filter
            /// is GL_NEAREST or GL_LINEAR.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.StdCall)]
            public delegate void glBlitFramebuffer(int srcX0, int srcY0, int srcX1, int srcY1, int dstX0, int dstY0, int dstX1, int dstY1, uint mask, uint filter);

            /// <summary>
            /// Returns GL_FRAMEBUFFER_COMPLETE or one of the incomplete codes for the framebuffer
            /// bound to target.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.StdCall)]
            public delegate uint glCheckFramebufferStatus(uint target);

            /// <summary>
            /// The mask is a combination of GL_COLOR_BUFFER_BIT, GL_DEPTH_BUFFER_BIT and
            /// GL_STENCIL_BUFFER_BIT.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.StdCall)]
            public delegate void glClear(uint mask);

            /// <summary>
            /// Components are clamped to the range 0 to 1 and are used by later color clears.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.StdCall)]
            public delegate void glClearColor(float red, float green, float blue, float alpha);

            /// <summary>
            /// The array must hold at least n names; a name of 0 or one that was never generated is
            /// ignored.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.StdCall)]
            public delegate void glDeleteFramebuffers(uint n, uint[] framebuffers);

            /// <summary>
            /// The array must hold at least n names; deleting a renderbuffer that is attached to
            /// the bound framebuffer also detaches it.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.StdCall)]
            public delegate void glDeleteRenderbuffers(uint n, uint[] renderbuffers);

            /// <summary>
            /// Attaches a renderbuffer to an attachment point such as GL_COLOR_ATTACHMENT0 or
            /// GL_DEPTH_STENCIL_ATTACHMENT; the renderbuffer target is GL_RENDERBUFFER.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.StdCall)]
            public delegate void glFramebufferRenderbuffer(uint target, uint attachment, uint renderbuffertarget, uint renderbuffer);

            /// <summary>
            /// Writes n new names into the array, which must hold at least n elements. A uint[] is
            /// blittable and pinned during the call, so the written names are visible to the caller
            /// afterwards.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.StdCall)]
            public delegate void glGenFramebuffers(uint n, uint[] framebuffers);

            /// <summary>
            /// Same contract as glGenFramebuffers: at least n elements, filled with new
            /// renderbuffer names.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.StdCall)]
            public delegate void glGenRenderbuffers(uint n, uint[] renderbuffers);

            /// <summary>
            /// Returns a pointer to a null-terminated string owned by GL, or zero on error. Read it
            /// with Marshal.PtrToStringAnsi and never free it. A current context is needed for a
            /// meaningful result.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.StdCall)]
            public delegate IntPtr glGetString(uint name);

            /// <summary>
            /// Selects the color buffer, such as GL_BACK or GL_COLOR_ATTACHMENT0, that glReadPixels
            /// reads from.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.StdCall)]
            public delegate void glReadBuffer(uint mode);

            /// <summary>
            /// Writes width times height pixels into data, starting at the lower-left corner with
            /// rows ordered bottom to top. For 640 by 480 in GL_BGRA and GL_UNSIGNED_BYTE the
            /// buffer needs 640 * 480 * 4 = 1,228,800 bytes, plus any row padding GL_PACK_ALIGNMENT
            /// requires.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.StdCall)]
            public delegate void glReadPixels(int x, int y, uint width, uint height, uint format, uint type, IntPtr data);

            /// <summary>
            /// Allocates storage for the bound renderbuffer, for example GL_DEPTH24_STENCIL8 for a
            /// combined depth and stencil attachment; earlier contents are discarded.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.StdCall)]
            public delegate void glRenderbufferStorage(uint target, uint internalformat, uint width, uint height);

            /// <summary>
            /// The device context must already have a pixel format set; the result is a context
            /// handle, or zero on failure.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.StdCall)]
            public delegate IntPtr wglCreateContext(IntPtr hdc);

            /// <summary>
            /// Pass zero as hShareContext to share nothing. The attribute list is name and value
            /// pairs ending with 0, and a null array means default attributes. Returns zero on
            /// failure, with one of the ERROR_INVALID_ codes above as the last error.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.StdCall)]
            public delegate IntPtr wglCreateContextAttribsARB(IntPtr hdc, IntPtr hShareContext, int[] attribList);

            /// <summary>
            /// Returns nonzero on success; a context that is current on another thread cannot be
            /// deleted.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.StdCall)]
            public delegate int wglDeleteContext(IntPtr hrc);

            /// <summary>
            /// Delegates marshal strings as ANSI by default, which matches this function's
            /// narrow-character name argument. Returns zero when the name is unknown or no context
            /// is current.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.StdCall)]
            public delegate IntPtr wglGetProcAddress(string name);

            /// <summary>
            /// Returns nonzero on success; passing a zero context makes the calling thread's
            /// current context not current. A context is current for a single thread at a time.
            /// </summary>
            [UnmanagedFunctionPointer(CallingConvention.StdCall)]
            public delegate int wglMakeCurrent(IntPtr hdc, IntPtr hrc);
        }
    }
}
